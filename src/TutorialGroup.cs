// Tutorial groups, read from PlayerInfos.m_TutorialGroup like TutorialManager.TutorialABTestingType:
// the group that plays every in-game tutorial (2, AllTutorials) is also the group that skips the deltaDNA tutorials.
public enum TutorialGroup
{
	FIRST_VISIT = 2,
	GAMETYPES = 2,
	DELTA = 2,
}
