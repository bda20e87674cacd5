/*
 * Models the pointing device request, which holds an optional touchpad on/off state and an
 * optional intermediate response duration. The serializer skips both nullable properties and
 * handles only the setting array. The array's getter writes an element for each property that has
 * a value. Its setter clears both properties and then fills them from the matching elements.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [XmlRoot("PointingDeviceRequest", Namespace=null)]
    public sealed class TouchPadRequest
    {
        [XmlIgnore]
        public bool? IsTouchPadEnabled { get; set; }

        [XmlIgnore]
        public TimeSpan? ResponseDuration { get; set; }

        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
		{
			get
			{
				List<Setting> result = new List<Setting>();
				if (IsTouchPadEnabled.HasValue)
				{
					// The nullable's ToString gives "True" or "False", which the setter reads back
					// case-insensitively.
					result.Add(
						new Setting()
						{
							Key = "TouchPadEnabled",
							Value = IsTouchPadEnabled.ToString(),
							Enabled = null,
							ErrorCode = null
						});
				}

                // The duration is written in TimeSpan's default form, for example 00:00:05, which
                // TimeSpan.TryParse accepts.
                if (ResponseDuration.HasValue)
                {
                    result.Add(
                        new Setting()
                        {
                            Key = "IntermediateResponseDuration",
                            Value = ResponseDuration.ToString(),
                            Enabled = null,
                            ErrorCode = null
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

				//Assign default value, for less checking after loop
				IsTouchPadEnabled = null;
                ResponseDuration = null;

                //Assign current value from Xml response
                foreach (var setting in value)
				{
					// The null check keeps the first usable element. An element whose value is
					// neither true nor false leaves the property null, so a later duplicate can
					// still set it.
					if (IsTouchPadEnabled == null && setting.Key.Equals("TouchPadEnabled", StringComparison.InvariantCultureIgnoreCase))
					{
						if (setting.Value.Equals(Boolean.TrueString, StringComparison.InvariantCultureIgnoreCase))
						{
							IsTouchPadEnabled = true;
						}
						else if (setting.Value.Equals(Boolean.FalseString, StringComparison.InvariantCultureIgnoreCase))
						{
							IsTouchPadEnabled = false;
						}
					}
                    else if (ResponseDuration == null &&
                        setting.Key.Equals("IntermediateResponseDuration", StringComparison.InvariantCultureIgnoreCase))
                    {
                        TimeSpan duration;
                        // A duration that cannot be parsed is ignored and leaves the property
                        // null.
                        if (TimeSpan.TryParse(setting.Value, out duration))
                        {
                            ResponseDuration = duration;
                        }
                    }
                }
			}
		}
    }
}
