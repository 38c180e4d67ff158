/// <summary>
/// eWaitSecond, eCameraMove and eObjectiveStartCameraAnimation all equal 2 and cannot be told
/// apart; eAskMovePanel is 3.
/// </summary>
public enum DisplayType
{
	eStoryPanel,
	eObjectiveStartPanel,
	eWaitSecond,
	eCameraMove = 2,
	eObjectiveStartCameraAnimation = 2,
	eAskMovePanel
}
