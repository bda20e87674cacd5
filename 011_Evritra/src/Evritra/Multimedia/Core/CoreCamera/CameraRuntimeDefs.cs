/*
 * Maps camera position words to CameraLocation values and back. Parsing ignores case, so "Front"
 * and "FRONT" both give Front, and "all" stands for the Max value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Evritra.Multimedia.Contracts.Camera;

namespace Evritra.Multimedia.Core.CoreCamera
{
	public static class CameraRuntimeDefs
	{
		public static Dictionary<String, CameraTypes.CameraLocation> Location = new Dictionary<String, CameraTypes.CameraLocation>(StringComparer.OrdinalIgnoreCase)
		{
			{ "all", CameraTypes.CameraLocation.Max },
			{ "front", CameraTypes.CameraLocation.Front },
			{ "rear", CameraTypes.CameraLocation.Rear },
		};

		/// <summary>
		/// The reverse of Location, giving the lowercase word for each value.
		/// </summary>
		public static Dictionary<CameraTypes.CameraLocation, String> LocationStr = new Dictionary<CameraTypes.CameraLocation, String>
		{
			{ CameraTypes.CameraLocation.Max, "all" },
			{ CameraTypes.CameraLocation.Front, "front" },
			{ CameraTypes.CameraLocation.Rear, "rear" },
		};
	}
}
