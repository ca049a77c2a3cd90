/*
 * Holds an XML attribute's name and value; ToString renders them as name="value", e.g. id="7".
 */
namespace ContacterBook.Data
{
	public class TXmlAttribute
	{
		public string Name;
		public string Value;
		public TXmlAttribute(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}
		public override string ToString()
		{
			return string.Format("{0}=\"{1}\"", Name, Value);
		}
	}
}
