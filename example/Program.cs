/*
 * Reads the HTML file named by the first argument and prints the XML that HtmlParser builds from
 * it, then the elements named by the second argument. It then parses the same text with StmlParser
 * and prints, for each srcTag in the reference document, where its brackets, attribute names and
 * attribute values lie in the source.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using VeldaRen.htmlParser;

namespace VeldaRen.htmlParser.Example
{
	/// <summary>
	/// Picks the elements with one tag name.
	/// </summary>
	class TagSearcher : XmlSearcher
	{
		private string tag;

		public TagSearcher(string tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// Plain string equality, so the match is case-sensitive against the element names in the
		/// parsed document.
		/// </summary>
		public override bool elementCondition(XmlElement node)
		{
			return node.Name == tag;
		}
	}

	class Program
	{
		// Usage: dotnet run --project example -- FILE.html TAG
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.WriteLine("usage: dotnet run --project example -- FILE.html TAG");
				// Exit codes are 2 for a wrong argument count, 1 for a parser failure and 0 on
				// success.
				return 2;
			}
			string html = File.ReadAllText(args[0]);

			try
			{
				XmlDocument doc = new HtmlParser().Parser2DOM(html);
				Console.WriteLine("XML:");
				Console.WriteLine(doc.OuterXml);

				ArrayList found = new ArrayList();
				new TagSearcher(args[1]).Search(doc, ref found);
				Console.WriteLine("Elements named " + args[1] + ": " + found.Count);
				foreach (XmlElement xe in found)
					Console.WriteLine("  " + xe.OuterXml);

				XmlDocument xmlDoc, refDoc;
				new StmlParser().Parser2DOM(html, out xmlDoc, out refDoc);
				// The pointer reads offsets out of refDoc, so it must be given the same html
				// string that was parsed.
				StmlPointer pointer = new StmlPointer(html, refDoc);
				Console.WriteLine("Source spans:");
				foreach (XmlElement srcTag in refDoc.SelectNodes("//srcTag"))
				{
					Console.WriteLine("  " + srcTag.GetAttribute("tagName") + " start " + pointer.StartTagBrackets(srcTag)
						+ " end " + pointer.EndTagBrackets(srcTag));
					foreach (XmlElement attr in srcTag.SelectNodes("srcAttr"))
					{
						string name = attr.GetAttribute("attrName");
						Console.WriteLine("    " + name + " name " + pointer.AttrName(srcTag, name)
							+ " value " + pointer.AttrValue(srcTag, name));
					}
				}
			}
			catch (ErrorHtmlParserException e)
			{
				Console.WriteLine("error: " + e.Message);
				return 1;
			}
			return 0;
		}
	}
}
