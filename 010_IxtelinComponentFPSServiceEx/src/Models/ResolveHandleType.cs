/*
 * An internal enum of three kinds ending in Cortex, valued 0 to 2 in order.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models
{
	internal enum ResolveHandleType
	{
		JsToCortex,
		FpsToCortex,
		ConsoleViewerToCortex
	}
}
