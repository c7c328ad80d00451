/*
 * Runs the game's audio components, asset bundle loading, lazy picture loading and the bundle
 * manager singleton inside the engine runtime, and checks what they do with xUnit. Seven tests
 * call Player.Reset, build sounds from the SFX bank or bare containers, and move time with
 * Player.Run. The first two open a GameSession and pass time with its "wait" commands instead.
 * Results are read from callbacks, play state and volume, or from the exceptions recorded in
 * Player.Errors, which Threw searches by type name.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using EngineRuntime;
using RenneVan;
using UnityEngine;
using Xunit;

// The audio system's events and containers, the asset bundles, the lazy loading of pictures and the managers' singletons.
public class AudioTests
{
	// A copy of an SFX bank event (its clip a blank placeholder: it ends at once unless it loops).
	static AudioEvent NewSound(bool i_Loop)
	{
		// Instantiate returns a copy, so setting loop below leaves the bank loaded by Resources
		// unchanged for other tests.
		GameObject sound = Object.Instantiate(Resources.Load<GameObject>("Audio/SFX").transform.GetChild(0).gameObject);
		sound.GetComponent<AudioSource>().loop = i_Loop;
		return sound.GetComponent<AudioEvent>();
	}

	// A container on an object woken only once i_Setup has set its fields, as a prefab's are.
	static T NewContainer<T>(System.Action<T> i_Setup) where T : AudioEventBase
	{
		GameObject go = new GameObject(typeof(T).Name);
		// Deactivating before AddComponent is what holds back the wake-up. On an active object the
		// container would wake with its fields not yet set.
		go.SetActive(false);
		T container = go.AddComponent<T>();
		i_Setup(container);
		go.SetActive(true);
		return container;
	}

	static bool Threw(string i_Type)
	{
		// This matches stack trace text, so an exception that passed through any type whose name
		// contains i_Type counts. Errors without a stack trace are skipped.
		return Player.Errors.Exists(e => e.StackTrace != null && e.StackTrace.Contains(i_Type));
	}

	[Fact]
	public void ALazyLoadWithoutCallbackStillCallsTheOthersWaitingForThatPicture()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			List<string> loaded = new List<string>();
			Transform parent = new GameObject("Icon").transform;
			// The first request has no callback. The assertion needs the second request for the
			// same id to be called back exactly once.
			LazyLoadingManager.Instance.LoadAsset(parent, "E1", null);
			LazyLoadingManager.Instance.LoadAsset(parent, "E1", (id, texture) => loaded.Add(id));
			session.Do("wait 1");
			Assert.Equal(new[] { "E1" }, loaded);
		}
	}

	[Fact]
	public void ABundleBankStartsItsLoadAndIsDestroyedWithoutAController()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 1");
			GameObject bank = new GameObject("Bank");
			// Set up while inactive so the handler first runs as a Bundle with its name.
			// Destroying the bank mid-load must leave no exception traced to AudioHandler.
			bank.SetActive(false);
			AudioHandler handler = bank.AddComponent<AudioHandler>();
			handler.m_AudioType = AudioHandler.AudioType.Bundle;
			handler.m_BundleName = "Bank";
			bank.SetActive(true);
			session.Do("wait 0.5");
			Assert.True(Singleton<SoldaNor.BundleManager>.Exists());
			Object.Destroy(bank);
			session.Do("wait 0.1");
			Assert.False(Threw("AudioHandler"));
		}
	}

	[Fact]
	public void AShuffledSoundEndsOnce()
	{
		Player.Reset();
		AudioEvent sound = NewSound(false);
		AudioRandom random = NewContainer<AudioRandom>(r =>
		{
			r.m_RandomType = AudioRandom.RandomType.Shuffle;
			r.m_AudioEventList.Add(new AudioRandom.AudioEventCollection { m_AudioEvent = sound });
		});
		int ended = 0;
		random.m_AudioEnded += e => ended++;
		random.Play();
		// A non-looping sound with the blank clip ends at once, so 0.2 s covers its end. A count
		// of 2 would mean the end was reported twice.
		Player.Run(0.2f);
		Assert.Equal(1, ended);
	}

	[Fact]
	public void ARandomStartResumedAfterAPauseStartsNoOtherSound()
	{
		Player.Reset();
		AudioEvent sound = NewSound(true);
		int played = 0;
		sound.m_AudioPlay += e => played++;
		AudioRandomStart start = NewContainer<AudioRandomStart>(r =>
		{
			r.m_AudioEvent = sound;
			r.m_StartTime = 1f;
			r.m_RandomPart = 0f;
		});
		start.Play();
		Player.Run(1.2f);
		// At 1.2 s the 1 s start time has passed and the sound has played once. Pausing, playing
		// again and running 1.5 s more must neither replay nor stop it.
		start.Pause();
		start.Play();
		Player.Run(1.5f);
		Assert.Equal(1, played);
		Assert.True(sound.IsPlaying());
	}

	[Fact]
	public void ASequenceStoppedDuringAFadingIntroPlaysItsExtroInOrder()
	{
		Player.Reset();
		AudioEvent intro = NewSound(true);
		intro.gameObject.AddComponent<AudioFadeOut>();
		AudioEvent first = NewSound(true);
		AudioEvent second = NewSound(true);
		AudioSequence sequence = NewContainer<AudioSequence>(s =>
		{
			s.m_SequenceIntro.Add(new AudioSequence.SequenceItem { m_AudioEvent = intro });
			s.m_SequenceExtro.Add(new AudioSequence.SequenceItem { m_AudioEvent = first });
			s.m_SequenceExtro.Add(new AudioSequence.SequenceItem { m_AudioEvent = second });
		});
		sequence.Play();
		Player.Run(0.2f);
		// Stop comes 0.2 s in, during the looping intro. Because the first extro item loops, it
		// never ends, so the second must not start.
		sequence.Stop();
		Player.Run(1.5f);
		Assert.False(intro.IsPlaying());
		Assert.True(first.IsPlaying());
		Assert.False(second.IsPlaying());
	}

	[Fact]
	public void ABlendContainerKeepsTheVolumeSetWhileItPlays()
	{
		Player.Reset();
		AudioEvent sound = NewSound(true);
		AudioBlendContainer blend = NewContainer<AudioBlendContainer>(b =>
		{
			AudioBlendContainer.AudioEventGroup group = new AudioBlendContainer.AudioEventGroup();
			group.m_BlendAudioEvents.Add(new AudioBlendContainer.BlendAudioEvent { m_AudioEvent = sound, m_EndPower = 100f });
			b.m_AudioEventGroupList.Add(group);
		});
		blend.Play();
		blend.SetVolume(0.5f);
		// SetPower comes after SetVolume, and the source must still hold 0.5.
		blend.SetPower(50f);
		Assert.Equal(0.5f, sound.m_MySource.volume);
	}

	[Fact]
	public void ATrackerWithAnEmptyTrackPlaysPausesAndStops()
	{
		Player.Reset();
		// These buffers are set by hand. The checks are that no AudioTracker exception is recorded
		// over 1.2 s and that pause, play, seek and stop do not throw.
		AudioTracker tracker = NewContainer<AudioTracker>(t =>
		{
			t.m_BufferInt = new int[16];
			t.m_BufferInt[0] = 1;
			t.m_BufferFloat = new float[] { 0f, 1f };
		});
		tracker.Play();
		Player.Run(1.2f);
		Assert.False(Threw("AudioTracker"));
		tracker.Pause();
		tracker.Play();
		tracker.SetAudioAtTime(0.5f);
		tracker.Stop();
	}

	[Fact]
	public void AFadeOutWhoseCurveStartsBelowTheVolumeStillStops()
	{
		Player.Reset();
		AudioEvent sound = NewSound(true);
		sound.gameObject.SetActive(false);
		sound.gameObject.AddComponent<AudioFadeOut>().m_Curve = AnimationCurve.Linear(0f, 0.5f, 1f, 0f);
		sound.gameObject.SetActive(true);
		sound.Play();
		// Stop runs on a background thread joined for up to 5 s. A Stop that never returns then
		// fails the test instead of hanging it, and the stuck thread cannot keep the process
		// alive.
		Thread stop = new Thread(() => sound.Stop()) { IsBackground = true };
		stop.Start();
		Assert.True(stop.Join(5000));
		Player.Run(1.2f);
		Assert.False(sound.IsPlaying());
	}

	[Fact]
	public void AFailedBundleLoadReportsOnceAndLoadsGoOnAfterUnloadingAll()
	{
		Player.Reset();
		AssetBundleManager bundles = AssetBundleManager.Instance;
		// No bundle server here: the manifest it would download, empty
		typeof(AssetBundleManager).GetField("manifest", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(bundles, System.Activator.CreateInstance(typeof(AssetBundleManifest), true));
		List<bool> loaded = new List<bool>();
		// With an empty manifest, each load of "icons" must answer exactly once with isLoaded
		// false, both before and after UnLoadAllAssetBundle.
		bundles.LoadAssetBundle("icons", (name, bundle, isLoaded, error) => loaded.Add(isLoaded));
		Player.Run(0.5f);
		Assert.Equal(new[] { false }, loaded);

		bundles.UnLoadAllAssetBundle("icons");
		Player.Run(0.5f);
		bundles.LoadAssetBundle("icons", (name, bundle, isLoaded, error) => loaded.Add(isLoaded));
		Player.Run(0.5f);
		Assert.Equal(new[] { false, false }, loaded);
	}
}
