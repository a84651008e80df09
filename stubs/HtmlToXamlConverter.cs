// Stand-in for the HtmlToXamlConverter class that the client was written against, which no
// package serves: a small converter of a definition's HTML into the XAML text of a FlowDocument
// (or a Section), with HtmlAgilityPack doing the parsing. Only the member the client calls.
namespace HTMLConverter
{
	using System.Collections.Generic;
	using System.Net;
	using System.Xml.Linq;
	using HtmlAgilityPack;

	public static class HtmlToXamlConverter
	{
		private static readonly XNamespace _xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		private static readonly Dictionary<string, string> _inlines = new Dictionary<string, string>
		{
			{ "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" }, { "a", "Hyperlink" }
		};

		public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
		{
			HtmlDocument html = new HtmlDocument();
			html.LoadHtml(htmlString);
			XElement paragraph = new XElement(_xaml + "Paragraph", ConvertChildren(html.DocumentNode));
			return new XElement(_xaml + (asFlowDocument ? "FlowDocument" : "Section"), paragraph).ToString(SaveOptions.DisableFormatting);
		}

		private static IEnumerable<XNode> ConvertChildren(HtmlNode parent)
		{
			foreach (HtmlNode node in parent.ChildNodes)
			{
				string inline;
				if (node.NodeType == HtmlNodeType.Text)
				{
					// Plain text in a Paragraph or span is read as a Run, and keeps its spaces.
					yield return new XText(WebUtility.HtmlDecode(node.InnerText));
				}
				else if (node.Name == "br")
				{
					yield return new XElement(_xaml + "LineBreak");
				}
				else if (node.NodeType == HtmlNodeType.Element && _inlines.TryGetValue(node.Name, out inline))
				{
					XElement element = new XElement(_xaml + inline, ConvertChildren(node));
					if (inline == "Hyperlink" && node.Attributes["href"] != null)
					{
						element.SetAttributeValue("NavigateUri", WebUtility.HtmlDecode(node.Attributes["href"].Value));
					}
					yield return element;
				}
				else
				{
					// Any other tag keeps only its text.
					foreach (XNode child in ConvertChildren(node)) yield return child;
				}
			}
		}
	}
}
