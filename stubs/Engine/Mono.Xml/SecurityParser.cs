// Stand-in for Mono.Xml.SecurityParser (Mono's class library): reads an XML text into a
// System.Security.SecurityElement tree (SecurityElement.FromString returns null on .NET 10).
using System.Security;
using System.Xml;

namespace Mono.Xml
{
  public class SecurityParser
  {
    SecurityElement m_Root;

    public void LoadXml(string xml)
    {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(xml);
      m_Root = Convert(doc.DocumentElement);
    }

    public SecurityElement ToXml() { return m_Root; }

    static SecurityElement Convert(XmlElement element)
    {
      SecurityElement se = new SecurityElement(element.Name);
      foreach (XmlAttribute a in element.Attributes) se.AddAttribute(a.Name, SecurityElement.Escape(a.Value));
      string text = null;
      foreach (XmlNode child in element.ChildNodes)
      {
        if (child is XmlElement e) se.AddChild(Convert(e));
        else if (child is XmlText || child is XmlCDataSection) text += child.Value;
      }
      if (text != null) se.Text = SecurityElement.Escape(text.Trim());
      return se;
    }
  }
}
