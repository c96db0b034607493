using System.Collections;
using Xunit;

namespace VeldaRen.htmlParser.Tests
{
	public class StageTests
	{
		static string Tokens(ArrayList tokens)
		{
			string s = "";
			foreach (Symbol t in tokens) s += t.ToString();
			return s;
		}

		static ArrayList List(params Symbol[] symbols)
		{
			return new ArrayList(symbols);
		}

		[Fact]
		public void PreLexer_cleans_the_text_for_the_lexer()
		{
			PreLexer p = new PreLexer();
			string s = p.toLower("<P>A<!-- c --><SCRIPT>x</SCRIPT>&amp;b&c<BR><IMG src=y><DD>d<B>");
			s = p.deleteComments(s);
			s = p.deleteScripts(s);
			s = p.deleteTag(s, "<p");
			s = p.deleteTag(s, "<br");
			s = p.replaceSimbol(s, " ");
			s = p.addUnclosed(s, "<img", "</img>");
			s = p.addUnclosed(s, "<dd", "</dd>");
			Assert.Equal("a b*c<img src=y></img><dd></dd>d<b>", s);
			// A close tag already in place is not added again.
			Assert.Equal("<img src=x></img><img src=y></img><b>",
				p.addUnclosed("<img src=x><img src=y></img><b>", "<img", "</img>"));
		}

		[Fact]
		public void PreLexer_refuses_unmatched_markers()
		{
			PreLexer p = new PreLexer();
			Assert.Throws<ErrorPreLexerException>(() => p.deleteComments("a<!-- b"));
			Assert.Throws<ErrorPreLexerException>(() => p.deleteComments("a --> b"));
			Assert.Throws<ErrorPreLexerException>(() => p.deleteScripts("<script>x"));
			Assert.Throws<ErrorPreLexerException>(() => p.deleteTag("a<br", "<br"));
		}

		[Fact]
		public void SrcPreLexer_blanks_what_it_removes_so_offsets_hold()
		{
			SrcPreLexer p = new SrcPreLexer();
			string src = "<!DOCTYPE html><P>a&amp;b<!-- c --><SCRIPT x>y</SCRIPT>--><!-- open";
			string s = p.replaceSimbol(p.deleteTag(p.deleteScripts(p.deleteComments(p.toLower(src))), "<!doctype"));
			Assert.Equal(new string(' ', 15) + "<p>a     b" + new string(' ', 30) + "--><!-- open", s);
			Assert.Equal(src.Length, s.Length);
		}

		[Fact]
		public void Lexer_reads_tags_attributes_and_text()
		{
			Assert.Equal("{lTag:a:0:0}{attr:href=\"x\":0:0}{attr:b='c':0:0}{attr:d='d':0:0}{endTag:>:0:0}" +
				"{text:t:0:0}{rTag:a:0:0}{endTag:>:0:0}{eof::0:0}",
				Tokens(new Lexer().TokenList("<a href=\"x\" b=c d b=e>t</a>")));
			Assert.Equal("{lTag:i:0:0}{attr:v='$b':0:0}{endTag:>:0:0}{docType:<!doctype x:0:0}{endTag:>:0:0}{eof::0:0}",
				Tokens(new Lexer().TokenList("<i v=<b><!doctype x>")));
		}

		[Fact]
		public void SrcLexer_reads_tokens_with_their_source_offsets()
		{
			Assert.Equal("{lTag:a:1:1}{attr:href=\"x\":8:10}{attr:b='c':14:14}{attr:d='d':16:16}{endTag:>:21:21}" +
				"{text:t:22:22}{rTag:a:25:25}{endTag:>:26:26}{eof::27:27}",
				Tokens(new SrcLexer().TokenList("<a href=\"x\" b=c d b=e>t</a>")));
		}

		[Fact]
		public void PreParser_edits_token_lists()
		{
			PreParser p = new PreParser();
			ArrayList l = List(new Symbol(sym.docType, "!x"), new Symbol(sym.endTag, ">"), new Symbol(sym.comment, "c"),
				new Symbol(sym.docType, "!y"), new Symbol(sym.eof));
			p.DeleteTagsByType(l, sym.docType);
			Assert.Equal("{endTag:>:0:0}{comment:c:0:0}{eof::0:0}", Tokens(l));
			p.DeleteTagsByTypeAndValue(l, sym.endTag, ">");
			Assert.Equal("{eof::0:0}", Tokens(l));

			l = new SrcLexer().TokenList("<b><img src=x><img src=y></img>a&amp;b c</b>");
			p.CloseOpenedTags(l, "img");
			p.DeleteSimbol(l, "+");
			Assert.Equal("{lTag:b:1:1}{endTag:>:2:2}{lTag:img:4:6}{attr:src='x':12:12}{endTag:>:13:13}" +
				"{rTag:img:0:0}{endTag:>:0:0}{lTag:img:15:17}{attr:src='y':23:23}{endTag:>:24:24}" +
				"{rTag:img:27:29}{endTag:>:30:30}{text:a+b c:31:39}{rTag:b:42:42}{endTag:>:43:43}{eof::44:44}", Tokens(l));
			Assert.Equal("a b c", p.replySimbol("a&nbsp;b&c", " "));
			Assert.Equal("", p.replySimbol("no entity", " "));
		}

		[Fact]
		public void PreParser_refuses_a_tag_with_no_closing_bracket()
		{
			ArrayList l = List(new Symbol(sym.lTag, "img"), new Symbol(sym.attr, "a='a'"), new Symbol(sym.text, "x"),
				new Symbol(sym.text, "y"), new Symbol(sym.eof));
			Assert.Throws<ErrorPreParserException>(() => new PreParser().CloseOpenedTags(l, "img"));
		}

		[Fact]
		public void Parser_writes_xml_and_repairs_tag_nesting()
		{
			Parser p = new Parser();
			p.Parse(new Lexer().TokenList("<r><b x=1><i>t</b></q></r>"));
			Assert.Equal("<r><b x='1'><i>t</i></b></r>", p.XmlOut());

			p = new Parser();
			p.Parse(new Lexer().TokenList("<html><body>open"));
			Assert.Equal("<html><body></body></html>", p.XmlOut());

			ErrorParserException e = Assert.Throws<ErrorParserException>(
				() => new Parser().Parse(new Lexer().TokenList("<!doctype html><html></html>")));
			Assert.Equal("Unfixed HTML syntax error", e.Message);
		}

		[Fact]
		public void SrcParser_writes_xml_and_the_reference()
		{
			SrcParser p = new SrcParser();
			p.Parse(new SrcLexer().TokenList("<r><b x=1><i>t</b></q></r>"));
			Assert.Equal("<r refId=\"0\"><b refId=\"1\" x='1'><i refId=\"2\">t</i></b></r>", p.XmlOut());
			Assert.EndsWith("\n<srcTag tagName=\"r\" id=\"0\">\n\t<tagName begin=\"1\" end=\"1\"/>" +
				"\n\t<rightBracket begin=\"2\" end=\"2\"/>\n<srcTag tagName=\"b\" id=\"1\">\n\t<tagName begin=\"4\" end=\"4\"/>" +
				"\n\t<srcAttr attrName=\"x\" begin=\"8\" end=\"8\"/>\n\t<rightBracket begin=\"9\" end=\"9\"/>" +
				"\n<srcTag tagName=\"i\" id=\"2\">\n\t<tagName begin=\"11\" end=\"11\"/>\n\t<rightBracket begin=\"12\" end=\"12\"/>" +
				"\n\t<text begin=\"13\" end=\"13\"/>\n\t<endTag begin=\"0\" end=\"0\"/>\n</srcTag>" +
				"\n\t<endTag begin=\"16\" end=\"16\"/>\n</srcTag>\n\t<endTag begin=\"24\" end=\"24\"/>\n</srcTag>", p.RefOut());
		}
	}
}
