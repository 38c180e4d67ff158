// Stands in for outside namespaces the scripts import but take no type from (behaviac designer, Behavior Designer, DOTween, Highlighting System, JetBrains.Annotations, MEC, Movement Effects, PlayMaker).
namespace Behaviac.Design.Nodes
{
	internal static class Placeholder
	{
	}
}

namespace BehaviorDesigner.Runtime
{
	internal static class Placeholder
	{
	}
}

namespace DG
{
	internal static class Placeholder
	{
	}
}

namespace HighlightingSystem
{
	internal static class Placeholder
	{
	}
}

namespace JetBrains.Annotations
{
	internal static class Placeholder
	{
	}
}

namespace MEC
{
	internal static class Placeholder
	{
	}
}

namespace MovementEffects
{
	internal static class Placeholder
	{
	}
}

namespace PlayMaker.Actions
{
	internal static class Placeholder
	{
	}
}
