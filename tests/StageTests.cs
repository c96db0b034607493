/*
 * Tests each stage on its own: PreLexer and SrcPreLexer cleaning strings, Lexer and SrcLexer
 * turning text into Symbols, PreParser editing token lists, and Parser and SrcParser writing XML
 * and the reference. Token lists are compared as the joined ToString of every Symbol, written as
 * {type:value:n:n}, where the plain Lexer leaves both numbers 0 and SrcLexer fills in source
 * offsets. Within guards calls that could loop on their input.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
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

		// Fails, rather than hangs, when the call does not return.
		static string Within(Func<string> call)
		{
			// On timeout the assertion fails; the abandoned task is not stopped.
			Task<string> t = Task.Run(call);
			Assert.True(t.Wait(5000), "the call did not return");
			return t.Result;
		}

		[Fact]
		public void PreLexer_cleans_the_text_for_the_lexer()
		{
			PreLexer p = new PreLexer();
			// Text is lowercased too, each cleanup step takes the previous result, and addUnclosed
			// puts the closer straight after the tag's ">", leaving b untouched.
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
			Assert.Equal("<b></b><img src=x></img>", p.addUnclosed("<b></b><img src=x>", "<img", "</img>"));
			// A stray closer before a block stays, and the block alone goes.
			Assert.Equal("a --> b  d", p.deleteComments("a --> b <!-- c --> d"));
			Assert.Equal("a </script> b  d", p.deleteScripts("a </script> b <script>c</script> d"));
			// An entity in the replacement is not replaced again.
			Assert.Equal("a&amp;b", Within(() => p.replaceSimbol("a&nbsp;b", "&amp;")));
		}

		[Fact]
		public void PreLexer_refuses_unmatched_markers()
		{
			PreLexer p = new PreLexer();
			// Each call has an opener without its closer, or a closer without an opener, or a tag
			// name with no ">".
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
			// Removed text is replaced by spaces of the same length: the doctype by 15, "&amp;" by
			// 5, and the comment (10) plus the script (20) by 30, so offsets into the result match
			// the source.
			string s = p.replaceSimbol(p.deleteTag(p.deleteScripts(p.deleteComments(p.toLower(src))), "<!doctype"));
			// Unlike PreLexer, the unmatched markers at the end are kept instead of throwing.
			Assert.Equal(new string(' ', 15) + "<p>a     b" + new string(' ', 30) + "--><!-- open", s);
			Assert.Equal(src.Length, s.Length);
			// The 10-character comment becomes 10 spaces, giving 12 between b and d.
			Assert.Equal("a --> b            d", p.deleteComments("a --> b <!-- c --> d"));
		}

		[Fact]
		public void Lexer_reads_tags_attributes_and_text()
		{
			// Unquoted values get single quotes and quoted ones keep theirs, a bare attribute
			// takes its name as value, and the repeated b is dropped in favour of the first.
			Assert.Equal("{lTag:a:0:0}{attr:href=\"x\":0:0}{attr:b='c':0:0}{attr:d='d':0:0}{endTag:>:0:0}" +
				"{text:t:0:0}{rTag:a:0:0}{endTag:>:0:0}{eof::0:0}",
				Tokens(new Lexer().TokenList("<a href=\"x\" b=c d b=e>t</a>")));
			Assert.Equal("{lTag:i:0:0}{attr:v='$b':0:0}{endTag:>:0:0}{docType:<!doctype x:0:0}{endTag:>:0:0}{eof::0:0}",
				Tokens(new Lexer().TokenList("<i v=<b><!doctype x>")));

			// A second call on the same lexer reads only its own string; comments are comment
			// tokens, and text is kept up to the end.
			Lexer lex = new Lexer();
			lex.TokenList("<a>x</a>");
			// A comment inside the tag list is one token even though it holds ">".
			Assert.Equal("{lTag:p:0:0}{endTag:>:0:0}{comment:<!-- a > b -->:0:0}{text:t:0:0}{rTag:p:0:0}{endTag:>:0:0}" +
				"{text:end:0:0}{eof::0:0}", Tokens(lex.TokenList("<p><!-- a > b -->t</p>end")));
		}

		[Fact]
		public void SrcLexer_reads_tokens_with_their_source_offsets()
		{
			// Offsets are of the value, not the name: "x" with quotes is 8 to 10, c is at 14, bare
			// d at its name 16, and eof at 27, the source length.
			Assert.Equal("{lTag:a:1:1}{attr:href=\"x\":8:10}{attr:b='c':14:14}{attr:d='d':16:16}{endTag:>:21:21}" +
				"{text:t:22:22}{rTag:a:25:25}{endTag:>:26:26}{eof::27:27}",
				Tokens(new SrcLexer().TokenList("<a href=\"x\" b=c d b=e>t</a>")));
			// Text right after a comment or doctype is text, and a script is one token.
			Assert.Equal("{docType:!x>:1:3}{text:a:4:4}{comment:<!-- c -->:5:14}{text:b:15:15}" +
				"{script:<script src=y>c<d</script>:16:41}{lTag:b:43:43}{endTag:>:44:44}{eof::45:45}",
				Tokens(new SrcLexer().TokenList("<!x>a<!-- c -->b<script src=y>c<d</script><b>")));
		}

		[Fact]
		public void PreParser_edits_token_lists()
		{
			PreParser p = new PreParser();
			ArrayList l = List(new Symbol(sym.docType, "!x"), new Symbol(sym.endTag, ">"), new Symbol(sym.comment, "c"),
				new Symbol(sym.docType, "!y"), new Symbol(sym.eof));
			// Every docType token is removed, and then every endTag whose value is ">".
			p.DeleteTagsByType(l, sym.docType);
			Assert.Equal("{endTag:>:0:0}{comment:c:0:0}{eof::0:0}", Tokens(l));
			p.DeleteTagsByTypeAndValue(l, sym.endTag, ">");
			Assert.Equal("{eof::0:0}", Tokens(l));

			l = new SrcLexer().TokenList("<b><img src=x><img src=y></img>a&amp;b c</b>");
			// Only the first img is closed; the inserted rTag and endTag carry offsets 0, and
			// DeleteSimbol replaces the entity in the text while its source span 31 to 39 stays.
			p.CloseOpenedTags(l, "img");
			p.DeleteSimbol(l, "+");
			Assert.Equal("{lTag:b:1:1}{endTag:>:2:2}{lTag:img:4:6}{attr:src='x':12:12}{endTag:>:13:13}" +
				"{rTag:img:0:0}{endTag:>:0:0}{lTag:img:15:17}{attr:src='y':23:23}{endTag:>:24:24}" +
				"{rTag:img:27:29}{endTag:>:30:30}{text:a+b c:31:39}{rTag:b:42:42}{endTag:>:43:43}{eof::44:44}", Tokens(l));
			Assert.Equal("a b c", p.replySimbol("a&nbsp;b&c", " "));
			// replySimbol returns an empty string when the input has no entity.
			Assert.Equal("", p.replySimbol("no entity", " "));
			Assert.Equal("a&amp;b", Within(() => p.replySimbol("a&nbsp;b", "&amp;")));
			l = List(new Symbol(sym.text, "&nbsp;"), new Symbol(sym.eof));
			p.DeleteSimbol(l, "");
			// An empty replacement leaves an empty text token rather than removing it.
			Assert.Equal("{text::0:0}{eof::0:0}", Tokens(l));
		}

		[Fact]
		public void PreParser_refuses_a_tag_with_no_closing_bracket()
		{
			ArrayList l = List(new Symbol(sym.lTag, "img"), new Symbol(sym.attr, "a='a'"), new Symbol(sym.text, "x"),
				new Symbol(sym.text, "y"), new Symbol(sym.eof));
			// The lTag is followed by text before any endTag.
			Assert.Throws<ErrorPreParserException>(() => new PreParser().CloseOpenedTags(l, "img"));
		}

		[Fact]
		public void Parser_writes_xml_and_repairs_tag_nesting()
		{
			Parser p = new Parser();
			p.Parse(new Lexer().TokenList("<r><b x=1><i>t</b></q></r>"));
			// "</b>" also closes the open i, and the stray "</q>" is dropped.
			Assert.Equal("<r><b x='1'><i>t</i></b></r>", p.XmlOut());

			p = new Parser();
			p.Parse(new Lexer().TokenList("<html><body>open"));
			// Tags still open at eof are closed in reverse order.
			Assert.Equal("<html><body>open</body></html>", p.XmlOut());

			ErrorParserException e = Assert.Throws<ErrorParserException>(
				() => new Parser().Parse(new Lexer().TokenList("<!doctype html><html></html>")));
			Assert.Equal("Unfixed HTML syntax error", e.Message);
		}

		[Fact]
		public void SrcParser_writes_xml_and_the_reference()
		{
			SrcParser p = new SrcParser();
			p.Parse(new SrcLexer().TokenList("<r><b x=1><i>t</b></q></r>"));
			// The reference nests srcTag elements; i, closed by "</b>", gets an endTag of 0,
			// "</b>" is at 16 and "</r>" at 24, and the stray "</q>" leaves no trace.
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
