/*
 * Converts an HTML string to an XML string, or to an XmlDocument, by running four stages in order:
 * PreLexer text rewrites, Lexer tokens, PreParser removal of docType tokens, then Parser output. A
 * stage's own exception is printed to the console and rethrown as ErrorHtmlParserException with
 * that stage's message. Any other exception from a stage becomes the same type with an "Unknown
 * error" message, so callers only need to catch one exception type. Parser2DOM runs Parser and
 * loads its result into the shared doc field.
 */
using System;
using System.Xml;

namespace VeldaRen.htmlParser
{

	//**********************************************
	//Функция парсинга
	public class HtmlParser
	{
		private string htmlString;
	    private string xmlString;
		private XmlDocument doc = new XmlDocument();

		
		//Функция парсинга. На вход - текст Html-строка, на выход - XML-строка
		public string Parser(string htmlString)
		{
			this.htmlString = htmlString;
			string str = ""; //переменная для скопирования строки
			
			//********PreLexer********
			PreLexer preLexer = new PreLexer();

			try
			{
				// Lowercasing comes first so the later lower-case searches such as "<script" or
				// "<meta" also match upper-case markup.
				str=preLexer.toLower(htmlString);
				str=preLexer.deleteComments(str);
				str=preLexer.deleteScripts(str);

				//***del tag***
				str=preLexer.deleteTag(str, "<p");
				str=preLexer.deleteTag(str, "</p");
				str=preLexer.deleteTag(str, "<br");
				str=preLexer.deleteTag(str, "</br");
				str=preLexer.deleteTag(str, "<hr");
				str=preLexer.deleteTag(str, "</hr");

				//***replace symbol***
				str=preLexer.replaceSimbol(str, " ");

				//***add unclosed tags ***
				str=preLexer.addUnclosed(str, "<meta", "</meta>");
				// For each opening tag, addUnclosed looks for the given close tag at the next '<'
				// and, if it is not there, inserts it right after the tag's '>', giving the Parser
				// a matching close for each.
				str=preLexer.addUnclosed(str, "<img", "</img>");
				str=preLexer.addUnclosed(str, "<input", "</input>");
				str=preLexer.addUnclosed(str, "<dd", "</dd>");
				str=preLexer.addUnclosed(str, "<dt", "</dt>");
				str=preLexer.addUnclosed(str, "<dl", "</dl>");
				str=preLexer.addUnclosed(str, "<area", "</area>");
				str=preLexer.addUnclosed(str, "<base", "</base>");
				str=preLexer.addUnclosed(str, "<frame", "</frame>");
				str=preLexer.addUnclosed(str, "<link", "</link>");
				str=preLexer.addUnclosed(str, "<param", "</param>");
			}
			catch (ErrorPreLexerException E)
			{
				Console.WriteLine(E.ToString());
				throw new ErrorHtmlParserException("PreLexer Error");
			}
			catch 
			{
				throw new ErrorHtmlParserException("Unknown error in PreLexer");
			}

			//********Lexer********
			System.Collections.ArrayList tokenArrayList = null;
			Lexer lex=new Lexer();
			
			try
			{
				tokenArrayList = lex.TokenList(str);
			}
			catch (ErrorLexerException E)
			{
				Console.WriteLine(E.ToString());
				throw new ErrorHtmlParserException("Lexer Error");
			}
			catch 
			{
				throw new ErrorHtmlParserException("Unknown error in Lexer");
			}

			//********PreParser********
			PreParser preParser = new PreParser();

			// DeleteTagsByType's result is not kept; the Parser below gets this same
			// tokenArrayList object.
			try
			{
				//***Delete DOCTYPE***
				preParser.DeleteTagsByType(tokenArrayList, sym.docType);
			}
			catch (ErrorPreParserException E)
			{
				Console.WriteLine(E.ToString());
				throw new ErrorHtmlParserException("PreParser Error");
			}
			catch 
			{
				throw new ErrorHtmlParserException("Unknown error in PreParser");
			}

			//********Parser********
			Parser pars=new Parser();
            
			try
			{
				pars.Parse(tokenArrayList);
			}
			catch (ErrorParserException E)
			{
				Console.WriteLine(E.ToString());
				throw new ErrorHtmlParserException("Parser Error");
			}
			catch 
			{
				throw new ErrorHtmlParserException("Unknown error in Parser");
			}

			xmlString = pars.XmlOut();
			
			return xmlString;
		}

		//Функция вывода DOM документа
		public XmlDocument Parser2DOM(string htmlString)
		{
			this.htmlString = htmlString;
			
			xmlString = this.Parser(htmlString);
			
			//вывод DOM
			try
			{
				// LoadXml replaces the contents of the one doc created with this object, so
				// repeated calls return the same instance.
				doc.LoadXml(xmlString);
			}
			catch (XmlException E)
			{
				Console.WriteLine(E.ToString());
				// Error always throws, so on an XmlException the return below is never reached.
				Error("DOM document have not created.");
			}		

			return doc;
		}

		protected void Error(string err) {
			throw new ErrorHtmlParserException(err);
		}

	}
}
