// The engine stand-in: the inspector attributes the scripts carry. They only mark.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
