/*
 * Models the pointing device response: the touchpad state, an enabled flag, an error code, and a
 * BIOS-reported state with its own boolean error flag. Only the setting array is serialized. Its
 * getter writes a TouchPadEnabled element when any of the first three properties is set, and an
 * IsTouchPadEnabledbyBIOS element when either BIOS property is set. Its setter reads both elements
 * back and matches keys case-sensitively.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [XmlRoot("PointingDeviceResponse", Namespace=null)]
    public sealed class TouchPadResponse
    {
		[XmlIgnore]
		public bool? IsTouchPadEnabled { get; set; }

		[XmlIgnore]
		public bool? Enabled { get; set; }

		[XmlIgnore]
		public ErrorCodeType? ErrorCode { get; set; }

		[XmlIgnore]
		public bool? IsTouchPadEnabledbyBios { get; set; }

		[XmlIgnore]
		public bool? ErrorCodeForIsTouchPadEnabledbyBios { get; set; }

        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                List<Setting> result = new List<Setting>();

				// Picks an ErrorCodeType member name. The explicit ErrorCode wins; otherwise the
				// name is "NoCapability" when the state is unknown, or "True"/"False" from the
				// state. For example, a null ErrorCode with the touchpad disabled gives the member
				// False.
				var errorCode = typeof(ErrorCodeType)
					.GetMember(
						ErrorCode == null ?
							(bool?)null == IsTouchPadEnabled ?
								ErrorCodeType.NoCapability.ToString() :
									IsTouchPadEnabled.ToString() :
										ErrorCode.ToString())
					.FirstOrDefault()
					.GetCustomAttribute<XmlEnumAttribute>();

				// Uses the member's XmlEnum name when one is found, and otherwise the same
				// computed text. The result is therefore never null.
				var errorCodeValue = errorCode != null ? errorCode.Name :
					ErrorCode == null ?
						(bool?)null == IsTouchPadEnabled ?
							ErrorCodeType.NoCapability.ToString() :
								IsTouchPadEnabled.ToString() :
									ErrorCode.ToString();

				// Because errorCodeValue is always set, a written element always carries
				// errorCode. For example, if only Enabled is true, the element has no text,
				// enabled "True" and errorCode "NoCapability".
				if (IsTouchPadEnabled != null || Enabled != null || ErrorCode != null)
				{
					result.Add(
						new Setting()
						{
							Key = "TouchPadEnabled",
							Value = IsTouchPadEnabled != null ? IsTouchPadEnabled.ToString() : null,
							Enabled = Enabled != null ? Enabled.ToString() : null,
							ErrorCode = errorCodeValue
						});
				}

				if (IsTouchPadEnabledbyBios != null || ErrorCodeForIsTouchPadEnabledbyBios != null)
				{
					result.Add(
						new Setting()
						{
							Key = "IsTouchPadEnabledbyBIOS",
							Value = IsTouchPadEnabledbyBios != null ? IsTouchPadEnabledbyBios.ToString() : null,
							ErrorCode = ErrorCodeForIsTouchPadEnabledbyBios != null ? ErrorCodeForIsTouchPadEnabledbyBios.ToString() : null,
						});
				}

				return result.ToArray();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException("XmlSettingListDoNotUse");
				}

				// Only these three are cleared. A list without the BIOS element leaves the BIOS
				// pair as it was.
				IsTouchPadEnabled = null;
				Enabled = null;
				ErrorCode = null;
				foreach (var setting in value)
				{
					if (setting.Key == "TouchPadEnabled")
					{
						// Matches the trimmed errorCode text case-insensitively against each
						// member's wire name. Text that matches no member leaves ErrorCode null.
						foreach (var field in Enum.GetValues(typeof(ErrorCodeType)))
						{
							var attribute = typeof(ErrorCodeType).GetMember(field.ToString()).FirstOrDefault().GetCustomAttribute<XmlEnumAttribute>();
							String key = attribute == null ?
								field.ToString() : attribute.Name;
							if (setting.ErrorCode != null && setting.ErrorCode.Trim().Equals(key, StringComparison.InvariantCultureIgnoreCase))
							{
								ErrorCode = (ErrorCodeType)field;
								break;
							}
						}

						bool value1;
						// TryParse fails on null or non-boolean text, which leaves the property
						// null. Later duplicate elements overwrite earlier ones.
						if (bool.TryParse(setting.Enabled, out value1))
						{
							Enabled = value1;
						}

						if (bool.TryParse(setting.Value, out value1))
						{
							IsTouchPadEnabled = value1;
						}
					}
					else if (setting.Key == "IsTouchPadEnabledbyBIOS")
                    {
						bool value1;
						// The BIOS error code is read as a boolean, not as an ErrorCodeType,
						// mirroring how the getter writes it.
						if (bool.TryParse(setting.ErrorCode, out value1))
						{
							ErrorCodeForIsTouchPadEnabledbyBios = value1;
						}

						if (bool.TryParse(setting.Value, out value1))
						{
							IsTouchPadEnabledbyBios = value1;
						}
					}
				}
			}
		}
    }
}
