// The game's touch input module: delivers the pointer events, except while AvoidEvent is set (a scripted camera move).
using UnityEngine.EventSystems;

namespace Assets.Script.Cameras
{
	public class CWTouchInputModule : StandaloneInputModule
	{
		public bool AvoidEvent { get; set; }

		public override void Process()
		{
			// While this is set, no pointer or navigation events are sent at all.
			if (!AvoidEvent)
			{
				base.Process();
			}
		}
	}
}
