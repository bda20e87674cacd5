/*
 * Lazily creates one shared instance, under a lock, of the GameCommon contract's fixed strings.
 * These are its name and version, the data type names of three responses, four notification IDs,
 * an associated app identifier, and the system and user plugin names. All values are set once
 * inside the lock on first access, and their private setters leave callers read-only. Each
 * same-named ContractConstants class in the other contract namespaces keeps its own separate
 * instance.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
	public sealed class ContractConstants
	{
		private static ContractConstants _contractConstants;
		private static readonly object _syncRoot = new object();
		public static ContractConstants Get
		{
			get
			{
				lock (_syncRoot)
				{
				if (_contractConstants == null)
				{
					_contractConstants = new ContractConstants();
					_contractConstants.ContractName = @"Gaming.GameCommon";
					_contractConstants.ContractVersion = @"1.0.0.0";

					// The first two data type names equal the XmlRoot names of CapabilityResponse
					// and GamingZoneCommonResponse.
					_contractConstants.DataTypeCapabilityResponse = @"CapabilityResponse";
					_contractConstants.DataTypeGamingZoneCommonResponse = @"GamingZoneCommonResponse";
					_contractConstants.DataTypeCommonAutoStatusResponse = @"CommonAutoStatusResponse";
					// Notification IDs are fixed GUID-formatted strings kept as text, not parsed
					// into Guid values.
					_contractConstants.NotificationIDNetworkBoostOffAlarm = @"E1CE9A35-CAC3-479E-B62C-1D8481C7D1B6";
					_contractConstants.NotificationIDNetworkBoostTips = @"84E1FFCA-6B44-4D52-A44B-6B70CCD79EA1";
					_contractConstants.NotificationIDAutoCloseOffAlarm = @"24082EA0-6FE7-4F08-837C-75AFF2FD7246";
                    _contractConstants.NotificationIDAutoCloseTips = @"47BE2D80-BB07-4253-81A0-63FEFBAC6B4E";
                    _contractConstants.AssociatedApp = @"E046963F.EvritraCompanion_k1h2ywk1493x8";
                    _contractConstants.EvritraGamingSystemPlugin = @"EvritraGamingSystemPlugin";
                    _contractConstants.EvritraGamingUserPlugin = @"EvritraGamingUserPlugin";
                }
				}
				
				return _contractConstants;
			}
		}
		
	
		public string ContractName { get; private set; }
		
		public string ContractVersion { get; private set; }
		
		public string DataTypeCapabilityResponse { get; private set; }

		public string DataTypeGamingZoneCommonResponse { get; private set; }

		public string DataTypeCommonAutoStatusResponse { get; private set; }

		public string NotificationIDNetworkBoostOffAlarm { get; private set; }

		public string NotificationIDNetworkBoostTips { get; private set; }

		public string NotificationIDAutoCloseOffAlarm { get; private set; }

		public string NotificationIDAutoCloseTips { get; private set; }

        public string AssociatedApp { get; private set; }

        public string EvritraGamingSystemPlugin { get; private set; }

        public string EvritraGamingUserPlugin { get; private set; }
    }
}
#pragma warning restore 1591
