/*
 * Provides three interchangeable strategies that answer TutorialManager's tutorial questions, one
 * for each A/B group. BaseTutorial fixes the set of queries. NoTutorial answers as if nothing were
 * pending, SingleTutorial looks only at TutorialManager.m_SingleTutorialInfo, and AllTutorials
 * scans TutorialManager.m_TutorialsInfo. Progress is kept in PlayerDataManager's player info
 * (m_SingleTutorialDone, m_LastTutorialIndex), while the entries and the popup belong to the
 * TutorialManager singleton. An entry counts as eligible when it is not ignored, not done and
 * passes its login condition; its IsDone calls back into TutorialManager, which routes the
 * question to the active strategy again.
 */
using DaltaZo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Queries that return an entry yield null when nothing matches, and GetNextTutorialIndex uses
/// int.MaxValue for none.
/// </summary>
public abstract class BaseTutorial
{
    public abstract TutorialManager.TutorialPrefabInfoLinker HasIntroTutorial();
    public abstract TutorialManager.TutorialPrefabInfoLinker CheckForTutorialCheat();
    public abstract TutorialManager.TutorialPrefabInfoLinker GetTutorialInfoForIndex(int tutorialIndex);
    public abstract TutorialManager.TutorialPrefabInfoLinker HasInstantTutorial();
    public abstract int GetNextTutorialIndex();
    public abstract bool IsThereTutorialEventRemaining();
    public abstract bool CheckForTrigger(TutorialManager.TutorialTrigger trigger);
    public abstract void OnTutorialFinish(int tutorialIndex);
    public abstract bool IsTutorialDone(int tutorialIndex);
}

/// <summary>
/// Strategy for the group without tutorials: every index counts as done, no entry is ever found and
/// triggers are never consumed.
/// </summary>
public class NoTutorial : BaseTutorial
{
    public override TutorialManager.TutorialPrefabInfoLinker HasIntroTutorial()
    {
        return null;
    }

    public override void OnTutorialFinish(int tutorialIndex)
    {
    }

    public override bool IsTutorialDone(int tutorialIndex)
    {
        return true;
    }

    public override TutorialManager.TutorialPrefabInfoLinker CheckForTutorialCheat()
    {
        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker GetTutorialInfoForIndex(int tutorialIndex)
    {
        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker HasInstantTutorial()
    {
        return null;
    }

    public override int GetNextTutorialIndex()
    {
        // int.MaxValue is the shared "no next tutorial" value, the same start value the other
        // strategies search down from.
        return int.MaxValue;
    }

    public override bool IsThereTutorialEventRemaining()
    {
        return false;
    }

    public override bool CheckForTrigger(TutorialManager.TutorialTrigger trigger)
    {
        return false;
    }
}

public class SingleTutorial : BaseTutorial
{
    public override bool IsThereTutorialEventRemaining()
    {
        // This is the exact negation of IsTutorialDone: with the flag false and
        // m_LastTutorialIndex 0 it is true, while the flag set or an index of 1 or more makes it
        // false.
        return (!Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SingleTutorialDone && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastTutorialIndex < 1);
    }

    public override bool IsTutorialDone(int tutorialIndex)
    {
        // The argument is not used, because completion is either the single flag or a recorded
        // last index of at least 1.
        return Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SingleTutorialDone || Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastTutorialIndex >= 1;
    }

    public override void OnTutorialFinish(int tutorialIndex)
    {
        // Only the flag changes; m_LastTutorialIndex is left as it is.
        Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SingleTutorialDone = true;
    }

    public override TutorialManager.TutorialPrefabInfoLinker HasIntroTutorial()
    {
        // The whole single entry is returned, not the page, once any of its pages is of Intro
        // type.
        if (
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_Ignore &&
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.IsDone &&
            Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.ValidateFacebookCondition()
        )
        {
            for (int i = 0; i < Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos.Count; i++)
            {
                if (Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos[i].GetTutorialType() == TutorialManager.TutorialType.Intro)
                {
                    return Singleton<TutorialManager>.Instance.m_SingleTutorialInfo;
                }
            }
        }

        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker CheckForTutorialCheat()
    {
        // The flag is cleared before the entry is returned, so one cheat request yields the entry
        // once.
        if (Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TriggerTutoCheat)
        {
            Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TriggerTutoCheat = false;
            return Singleton<TutorialManager>.Instance.m_SingleTutorialInfo;
        }
        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker GetTutorialInfoForIndex(int tutorialIndex)
    {
        // An exact index match is required; any other index gives null.
        if (Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialIndex == tutorialIndex)
        {
            return Singleton<TutorialManager>.Instance.m_SingleTutorialInfo;
        }

        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker HasInstantTutorial()
    {
        if (
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_Ignore &&
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.IsDone &&
            Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.ValidateFacebookCondition()
        )
        {
            for (int i = 0; i < Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos.Count; i++)
            {
                if (Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos[i].GetTutorialType() == TutorialManager.TutorialType.Instant)
                {
                    return Singleton<TutorialManager>.Instance.m_SingleTutorialInfo;
                }
            }
        }

        return null;
    }

    public override int GetNextTutorialIndex()
    {
        int index = int.MaxValue;
        // With a single entry the result is its index when it is eligible, else int.MaxValue; for
        // example, an eligible entry with index 0 gives 0.
        if (
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_Ignore &&
            !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.IsDone &&
            Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.ValidateFacebookCondition() &&
            Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialIndex < index
        )
        {
            index = Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialIndex;
        }

        return index;
    }

    public override bool CheckForTrigger(TutorialManager.TutorialTrigger trigger)
    {
        // While the popup is already running a tutorial, the trigger goes to it and no new
        // tutorial starts.
        if (Singleton<TutorialManager>.Instance.m_TutorialPopup.IsInTutorial())
        {
            return Singleton<TutorialManager>.Instance.m_TutorialPopup.CheckForTrigger(trigger);
        }
        else
        {
            // Only the first page decides: it must be Delayed and accept the trigger, and the
            // Count check keeps the [0] access in range for an entry without pages.
            if (
                !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_Ignore &&
                !Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.IsDone &&
                Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.ValidateFacebookCondition() &&
                Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos.Count > 0 &&
                Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos[0].GetTutorialType() == TutorialManager.TutorialType.Delayed &&
                Singleton<TutorialManager>.Instance.m_SingleTutorialInfo.m_TutorialPrefabInfos[0].TestTrigger(trigger)
            )
            {
                // Returning true tells the caller the trigger started the popup.
                Singleton<TutorialManager>.Instance.m_TutorialPopup.Setup(Singleton<TutorialManager>.Instance.m_SingleTutorialInfo);
                return true;
            }
        }
        return false;
    }
}

// Every tutorial of TutorialManager.m_TutorialsInfo, one after the other: m_LastTutorialIndex is the index of the last one done.
public class AllTutorials : BaseTutorial
{
    public override bool IsThereTutorialEventRemaining()
    {
        // True when some eligible entry has a page for which IsTutorialEventType holds.
        return FindTutorialWithPage(page => page.IsTutorialEventType()) != null;
    }

    public override bool IsTutorialDone(int tutorialIndex)
    {
        // Completion is ordered: with m_LastTutorialIndex 2, indices 0 to 2 count as done and 3
        // does not, whatever order they were played in.
        return Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastTutorialIndex >= tutorialIndex;
    }

    public override void OnTutorialFinish(int tutorialIndex)
    {
        // The index only moves forward: finishing 1 after 3 keeps 3, and finishing a higher index
        // marks every lower one done.
        if (tutorialIndex > Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastTutorialIndex)
        {
            Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastTutorialIndex = tutorialIndex;
        }
    }

    public override TutorialManager.TutorialPrefabInfoLinker HasIntroTutorial()
    {
        return FindTutorialWithPage(page => page.GetTutorialType() == TutorialManager.TutorialType.Intro);
    }

    public override TutorialManager.TutorialPrefabInfoLinker CheckForTutorialCheat()
    {
        // The first flagged entry in list order is returned and only its flag is cleared; other
        // flagged entries come out on later calls.
        for (int i = 0; i < Singleton<TutorialManager>.Instance.m_TutorialsInfo.Count; i++)
        {
            if (Singleton<TutorialManager>.Instance.m_TutorialsInfo[i].m_TriggerTutoCheat)
            {
                Singleton<TutorialManager>.Instance.m_TutorialsInfo[i].m_TriggerTutoCheat = false;
                return Singleton<TutorialManager>.Instance.m_TutorialsInfo[i];
            }
        }
        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker GetTutorialInfoForIndex(int tutorialIndex)
    {
        // The first entry with that index in list order wins, so a later duplicate is never
        // returned.
        for (int i = 0; i < Singleton<TutorialManager>.Instance.m_TutorialsInfo.Count; i++)
        {
            if (Singleton<TutorialManager>.Instance.m_TutorialsInfo[i].m_TutorialIndex == tutorialIndex)
            {
                return Singleton<TutorialManager>.Instance.m_TutorialsInfo[i];
            }
        }

        return null;
    }

    public override TutorialManager.TutorialPrefabInfoLinker HasInstantTutorial()
    {
        return FindTutorialWithPage(page => page.GetTutorialType() == TutorialManager.TutorialType.Instant);
    }

    public override int GetNextTutorialIndex()
    {
        int index = int.MaxValue;
        // The smallest index among eligible entries is picked regardless of list order: eligible
        // indices 4, 2 and 7 give 2, and no eligible entry gives int.MaxValue.
        for (int i = 0; i < Singleton<TutorialManager>.Instance.m_TutorialsInfo.Count; i++)
        {
            TutorialManager.TutorialPrefabInfoLinker tutorial = Singleton<TutorialManager>.Instance.m_TutorialsInfo[i];
            if (!tutorial.m_Ignore && !tutorial.IsDone && tutorial.ValidateFacebookCondition() && tutorial.m_TutorialIndex < index)
            {
                index = tutorial.m_TutorialIndex;
            }
        }

        return index;
    }

    public override bool CheckForTrigger(TutorialManager.TutorialTrigger trigger)
    {
        // TutorialManager.CheckForTrigger scans the same m_TutorialsInfo list.
        return Singleton<TutorialManager>.Instance.CheckForTrigger(trigger);
    }

    // The first tutorial still to do that has such a page.
    private TutorialManager.TutorialPrefabInfoLinker FindTutorialWithPage(System.Predicate<TutorialPrefabInfo> isPage)
    {
        // List order decides here, not m_TutorialIndex: an eligible entry earlier in the list wins
        // even when its index is larger.
        for (int i = 0; i < Singleton<TutorialManager>.Instance.m_TutorialsInfo.Count; i++)
        {
            TutorialManager.TutorialPrefabInfoLinker tutorial = Singleton<TutorialManager>.Instance.m_TutorialsInfo[i];
            if (!tutorial.m_Ignore && !tutorial.IsDone && tutorial.ValidateFacebookCondition())
            {
                for (int j = 0; j < tutorial.m_TutorialPrefabInfos.Count; j++)
                {
                    // Any page may match, not only the first, unlike the trigger checks, which
                    // read page 0 only.
                    if (isPage(tutorial.m_TutorialPrefabInfos[j]))
                    {
                        return tutorial;
                    }
                }
            }
        }

        return null;
    }
}
