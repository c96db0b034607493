/*
 * xUnit tests for the public entry points. HtmlParser and EHtmlParser turn HTML into an XML string
 * or an XmlDocument and report stage failures. StmlParser adds refIds to the XML and builds a
 * reference document of source offsets, and StmlPointer turns nodes of that reference into source
 * spans. XmlSearcher is checked for its visiting order. The helpers at the end build a pointer
 * from a source string and cut source text by inclusive begin and end offsets.
 */
using System.Collections;
using System.Xml;
using Xunit;

namespace VeldaRen.htmlParser.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// The expected XML lowercases text as well as tags, turns the entity into one space (hence
		/// three spaces in "hi   bye"), drops p and br, closes img, and single-quotes unquoted
		/// attribute values.
		/// </summary>
		const string Page = "<html><head><title>T</title></head><body><p>Hi &amp; bye<br><img src=a.png>" +
			"<a href=\"x.html\" class=big>Go</a></body></html>";
		const string PageXml = "<html><head><title>t</title></head><body>hi   bye<img src='a.png'></img>" +
			"<a href=\"x.html\" class='big'>go</a></body></html>";

		[Fact]
		public void HtmlParser_turns_html_into_xml_and_wraps_stage_failures()
		{
			Assert.Equal(PageXml, new HtmlParser().Parser(Page));
			// Parser gives single-quoted attributes, but OuterXml of the loaded document writes
			// double quotes, so the expectation is converted.
			Assert.Equal(PageXml.Replace('\'', '"'), new HtmlParser().Parser2DOM(Page).OuterXml);

			// An unclosed comment fails in the first stage, and the failure comes out as
			// ErrorHtmlParserException named after that stage.
			ErrorHtmlParserException e = Assert.Throws<ErrorHtmlParserException>(
				() => new HtmlParser().Parser("<html><!-- open</html>"));
			Assert.Equal("PreLexer Error", e.Message);
		}

		[Fact]
		public void HtmlParser_Parser2DOM_fails_on_xml_that_cannot_load()
		{
			// "1x" is not a valid XML name, so the string the stages produce cannot become a
			// document.
			ErrorHtmlParserException e = Assert.Throws<ErrorHtmlParserException>(
				() => new HtmlParser().Parser2DOM("<html><body><a 1x=y>t</a></body></html>"));
			Assert.Equal("DOM document have not created.", e.Message);
		}

		[Fact]
		public void EHtmlParser_reports_stage_failures_to_activate_and_a_cancel_stops()
		{
			EHtmlParser p = new EHtmlParser();
			Assert.Equal(PageXml, p.Parser(Page));
			Assert.Equal(PageXml.Replace('\'', '"'), p.Parser2DOM(Page).OuterXml);

			ArrayList events = new ArrayList();
			EHtmlParser goOn = new EHtmlParser();
			// The handler receives a stage name and a ref cancel flag; leaving the flag false lets
			// parsing go on, here giving an empty body and exactly one event.
			goOn.activate += (string e, ref bool cancel) => events.Add(e);
			Assert.Equal("<html><body></body></html>", goOn.Parser("<html><body><!-- open</body></html>"));
			Assert.Equal(new object[] { "PreLexerError" }, events.ToArray());

			EHtmlParser stop = new EHtmlParser();
			// Setting cancel makes Parser return null instead of a result.
			stop.activate += (string e, ref bool cancel) => cancel = true;
			Assert.Null(stop.Parser("<html><body><!-- open</body></html>"));
		}

		[Fact]
		public void EHtmlParser_Parser_after_a_cancelled_call_parses_its_own_input()
		{
			EHtmlParser p = new EHtmlParser();
			p.activate += (string e, ref bool cancel) => cancel = true;
			// With no failing stage the cancelling handler has no effect, and the call after a
			// cancelled one still returns its own result.
			Assert.Equal("<html><body>one</body></html>", p.Parser("<html><body>one</body></html>"));
			Assert.Null(p.Parser("<html><body><!-- open</body></html>"));
			Assert.Equal("<html><body>two</body></html>", p.Parser("<html><body>two</body></html>"));
		}

		[Fact]
		public void EHtmlParser_Parser2DOM_after_a_cancelled_call_parses_its_own_input()
		{
			EHtmlParser p = new EHtmlParser();
			Assert.Equal("<html><body>first</body></html>", p.Parser2DOM("<html><body>first</body></html>").OuterXml);
			// Input that yields no element gives a document with a null DocumentElement rather
			// than null or an exception.
			Assert.Null(p.Parser2DOM("</x>").DocumentElement);
			Assert.Equal("<html><body>third</body></html>", p.Parser2DOM("<html><body>third</body></html>").OuterXml);
		}

		[Fact]
		public void StmlParser_gives_xml_with_refIds_and_a_reference_of_source_offsets()
		{
			const string src = "<html><body><a href=\"x.html\">Go</a><img src=a.png></body></html>";
			XmlDocument xmlDoc, refDoc;
			new StmlParser().Parser2DOM(src, out xmlDoc, out refDoc);

			// refIds count start tags from 0 in source order, so html is 0, body 1, a 2 and img 3.
			Assert.Equal("<html refId=\"0\"><body refId=\"1\"><a refId=\"2\" href=\"x.html\">go</a>" +
				"<img refId=\"3\" src=\"a.png\"></img></body></html>", xmlDoc.OuterXml);
			XmlElement a = refDoc.GetElementById("2");
			Assert.Equal("a", a.GetAttribute("tagName"));
			// In src the "<a" starts at 12 (6 + 6), so the tag name span is 13 to 13; the href
			// value span 20 to 27 includes its quotes, and endTag 33 covers the name inside
			// "</a>".
			Assert.Equal("a", Span(src, a, "tagName"));
			Assert.Equal("\"x.html\"", Span(src, a, "srcAttr[@attrName='href']"));
			Assert.Equal(">", Span(src, a, "rightBracket"));
			// The text span keeps the source case "Go", while the XML holds "go".
			Assert.Equal("Go", Span(src, a, "text"));
			Assert.Equal("a", Span(src, a, "endTag"));
		}

		[Fact]
		public void StmlParser_closes_tags_still_open_at_the_end()
		{
			XmlDocument xmlDoc, refDoc;
			new StmlParser().Parser2DOM("<html><body><p>unclosed", out xmlDoc, out refDoc);
			Assert.Equal("<html refId=\"0\"><body refId=\"1\"><p refId=\"2\">unclosed</p></body></html>", xmlDoc.OuterXml);
			// Tags the parser closed at the end still get an endTag node in the reference, one per
			// srcTag.
			Assert.Equal(3, refDoc.SelectNodes("//srcTag/endTag").Count);
		}

		[Fact]
		public void StmlParser_wraps_a_parser_failure()
		{
			string x, r;
			ErrorHtmlParserException e = Assert.Throws<ErrorHtmlParserException>(
				() => new StmlParser().Parser("<!foo><html></html>", out x, out r));
			// A "<!" declaration before html makes the Parser stage fail.
			Assert.Equal("Parser Error", e.Message);
		}

		[Fact]
		public void StmlPointer_gives_source_spans_from_the_reference()
		{
			const string src = "<html><body><a href=\"x.html\" id=k>Go</a><img src=a.png></body></html>";
			StmlPointer p = Pointer(src);
			XmlElement a = p.TagPointer("2");

			Assert.Equal("<a href=\"x.html\" id=k>Go</a>", Text(src, p.TagBrackets(a)));
			Assert.Equal("a", Text(src, p.StartTagName(a)));
			Assert.Equal("a", Text(src, p.EndTagName(a)));
			Assert.Equal("<a href=\"x.html\" id=k>", Text(src, p.StartTagBrackets(a)));
			Assert.Equal("</a>", Text(src, p.EndTagBrackets(a)));
			Assert.Equal("href", Text(src, p.AttrName(a, "href")));
			Assert.Equal("\"x.html\"", Text(src, p.AttrValue(a, "href")));
			Assert.Equal("id", Text(src, p.AttrName(a, "id")));
			Assert.Equal("k", Text(src, p.AttrValue(a, "id")));
			// Text returns a list of Pairs, one per text run inside the tag.
			Assert.Equal("Go", Text(src, (Pair)p.Text(a)[0]));

			// Not in the reference, or closed by the parser rather than the source.
			Assert.True(p.AttrName(a, "src").isEqual(new Pair(-1, -1)));
			Assert.True(p.AttrValue(a, "it's").isEqual(new Pair(-1, -1)));
			Assert.True(p.EndTagBrackets(p.TagPointer("3")).isEqual(new Pair(-1, -1)));
			Assert.True(p.TagBrackets(p.TagPointer("3")).isEqual(new Pair(-1, -1)));

			// An element with no endTag node has no end brackets either.
			XmlDocument d = new XmlDocument();
			// A hand-built srcTag with a tag name but no endTag child.
			d.LoadXml("<srcTag><tagName begin=\"2\" end=\"2\"/></srcTag>");
			p = new StmlPointer(src, d);
			Assert.True(p.EndTagBrackets(d.DocumentElement).isEqual(new Pair(-1, -1)));
			Assert.True(p.TagBrackets(d.DocumentElement).isEqual(new Pair(-1, -1)));
		}

		[Fact]
		public void StmlPointer_AttrName_finds_names_written_in_capitals()
		{
			const string src = "<HTML><HEAD><STYLE type=\"text/css\"></STYLE></HEAD><BODY><A HREF=\"x.html\">Go</A>" +
				"<INPUT TYPE=text></BODY></HTML>";
			StmlPointer p = Pointer(src);
			// Tags are numbered html 0, head 1, style 2, body 3, A 4 and INPUT 5; the names are
			// found from lowercase keys, and the span of TYPE ends at Begin + 3 because End is
			// inclusive.
			Assert.Equal(src.IndexOf("HREF"), p.AttrName(p.TagPointer("4"), "href").Begin);
			Assert.Equal(new Pair(src.IndexOf("TYPE"), src.IndexOf("TYPE") + 3).ToString(),
				p.AttrName(p.TagPointer("5"), "type").ToString());
		}

		class ByName : XmlSearcher
		{
			public string name;
			public override bool elementCondition(XmlElement node) { return node.Name == name; }
		}

		[Fact]
		public void XmlSearcher_picks_matching_elements_in_document_order_root_first()
		{
			XmlDocument doc = new XmlDocument();
			// The root b comes first and matches follow document order: three b elements, then a
			// with n 1 before a with n 2.
			doc.LoadXml("<b><a n='1'><b/>t</a><b><a n='2'/></b></b>");
			ArrayList found = new ArrayList();
			new ByName { name = "b" }.Search(doc, ref found);
			Assert.Equal(3, found.Count);
			Assert.Same(doc.DocumentElement, found[0]);
			found.Clear();
			new ByName { name = "a" }.Search(doc, ref found);
			Assert.Equal("12", ((XmlElement)found[0]).GetAttribute("n") + ((XmlElement)found[1]).GetAttribute("n"));
		}

		static StmlPointer Pointer(string src)
		{
			XmlDocument xmlDoc, refDoc;
			new StmlParser().Parser2DOM(src, out xmlDoc, out refDoc);
			return new StmlPointer(src, refDoc);
		}

		static string Span(string src, XmlElement tag, string path)
		{
			XmlElement e = (XmlElement)tag.SelectSingleNode(path);
			// The begin and end attributes of the node at path are read as an inclusive span.
			return Text(src, new Pair(int.Parse(e.GetAttribute("begin")), int.Parse(e.GetAttribute("end"))));
		}

		static string Text(string src, Pair p)
		{
			// End is inclusive, so Pair(13, 13) yields one character.
			return src.Substring(p.Begin, p.End - p.Begin + 1);
		}
	}
}
