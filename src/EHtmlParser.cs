using System.Xml;

//Events
//Hendlind	Description
//PreLexerError	PreLexer Error
//LexerError	Lexer Error
//PreParserError	PreParser Error
//ParserError	Parser Error
//UnknownPreLexerError	Unknown error in PreLexer
//UnknownLexerError	Unknown error in Lexer
//UnknownPreParserError	Unknown error in PreParser
//UnknownParserError	Unknown error in Parser

namespace VeldaRen.htmlParser
{
	/// <summary>
	/// Runs the same pipeline as HtmlParser, but reports each stage failure through the activate
	/// event instead of throwing, and lets handlers decide whether to stop.
	/// </summary>
	public class EHtmlParser
	{
		private string htmlString;
		private string xmlString;
		private XmlDocument doc = new XmlDocument();
		/// <summary>
		/// Reset at the start of every call, so a cancel stops only the call it was set in.
		/// </summary>
		private bool CancelParse = false;

		public event ParserEventHendler activate;
		/// <summary>
		/// A handler sets CancelParse to true to stop the pipeline; it is passed by ref, so the
		/// change lands in this instance's field.
		/// </summary>
		public delegate void ParserEventHendler (string ErrorDecription, ref bool CancelParse);

		public string Parser(string htmlString)
		{
			this.htmlString = htmlString;
			CancelParse = false;
			xmlString = null;
			string str = ""; //переменная для скопирования строки
			
			//********PreLexer********
			PreLexer preLexer = new PreLexer();

			try
			{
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
			catch (ErrorPreLexerException)
			{
				if(activate != null)
					activate("PreLexerError", ref CancelParse);
			}
			catch 
			{
				if(activate != null)
					activate("UnknownPreLexerError", ref CancelParse);
			}
			// Without cancellation, the next stage still runs, even on a partly processed string
			// or a null token list.
			if(CancelParse) //если общая ошибка - немедленный выход 
				return xmlString;

			//********Lexer********
			System.Collections.ArrayList tokenArrayList = null;
			Lexer lex = new Lexer();
			
			try
			{
				tokenArrayList = lex.TokenList(str);
			}
			catch (ErrorLexerException)
			{
				if(activate != null)
					activate("LexerError", ref CancelParse);
			}
			catch 
			{
				if(activate != null)
					activate("UnknownLexerError", ref CancelParse);
			}
			if(CancelParse) //если общая ошибка - немедленный выход 
				return xmlString;

			//********PreParser********
			PreParser preParser = new PreParser();

			try
			{
				//***Delete DOCTYPE***
				preParser.DeleteTagsByType(tokenArrayList, sym.docType);
			}
			catch (ErrorPreParserException)
			{
				if(activate != null)
					activate("PreParserError", ref CancelParse);
			}
			catch 
			{
				if(activate != null)
					activate("UnknownPreParserError", ref CancelParse);
			}
			if(CancelParse) //если общая ошибка - немедленный выход 
				return xmlString;
			
			//********Parser********
			Parser pars = new Parser();

			try
			{
				pars.Parse(tokenArrayList);
			}
			catch (ErrorParserException)
			{
				if(activate != null)
					activate("ParserError", ref CancelParse);
			}
			catch 
			{
				if(activate != null)
					activate("UnknownParserError", ref CancelParse);
			}

			// Reached even after a parser error if no handler cancelled, so the output may be a
			// partial XML string.
			xmlString = pars.XmlOut();
			
			return xmlString;
		}

		//Функция вывода DOM документа
		public XmlDocument Parser2DOM(string htmlString)
		{
			this.htmlString = htmlString;
			doc = new XmlDocument();
			
			// Subscribed once, however many calls there are; EHandler only cancels on parser errors.
			activate -= new ParserEventHendler(EHandler);
			activate += new ParserEventHendler(EHandler);
			
			xmlString = this.Parser(htmlString);

			// On cancellation this returns the empty document made for this call.
			if(CancelParse) //если общая ошибка - немедленный выход 
				return doc;
			
			//вывод DOM
			try
			{
				doc.LoadXml(xmlString);
			}
			catch (XmlException)
			{
				if(activate != null)
					activate("DOMCreator", ref CancelParse);
			}		

			return doc;
		}

		private static void EHandler(string ErrorDecription, ref bool CancelParse)
		{
			// Only parser-stage errors cancel; errors from the earlier stages let the pipeline go
			// on.
			if (ErrorDecription=="ParserError" | ErrorDecription=="UnknownParserError")
				CancelParse=true;
		}
	}
}
