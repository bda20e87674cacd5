/*
 * Response that carries a success flag and a HardWareMachineInformationCS object. Didsuccess
 * travels as a single ResponseStatus Info entry under ResponseList with the key "Didsuccess".
 * hardwareinfo is a public field that XmlSerializer writes as a child element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
	[XmlRoot(ElementName = "HardWareMachineInfoResponseCS", Namespace = null)]
	public sealed class HardWareMachineInfoResponseCS
	{
		[XmlIgnore]
		public string Didsuccess { get; set; }

		public HardWareMachineInformationCS hardwareinfo;

		[XmlArray("ResponseList")]
		[XmlArrayItem("ResponseStatus", typeof(Info))]
		public Info[] XmlSettingListDoNotUse
		{
			get
			{
				List<Info> list = new List<Info>();
				if (this.Didsuccess != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.KeyDidsuccess,
						Value = this.Didsuccess.ToString()
					});
				}
				return list.ToArray();
			}
			set
			{
				// Didsuccess is a string, not a bool; it stays null when the list has no
				// "Didsuccess" entry, and any text is accepted unchanged.
				this.Didsuccess = null;
				Info info = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeyDidsuccess);
				if (info != null)
				{
					this.Didsuccess = info.Value;
				}
			}
		}
	}
}
