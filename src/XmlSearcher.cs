/*
 * Collects, in document order, every element of an XmlDocument for which a subclass's
 * elementCondition returns true, by a depth-first walk from the document element that descends
 * only through element children.
 */
using System.Collections;
using System.Xml;

namespace VeldaRen.htmlParser
{
	public abstract class XmlSearcher
	{
		public abstract bool elementCondition(XmlElement node);
		
		public void Search(XmlDocument doc, ref ArrayList al)
		{
			XmlElement node = doc.DocumentElement;
			treeWalk(node,ref al);
		}

		private void treeWalk(XmlElement node, ref ArrayList al)
		{
			if (elementCondition(node)) al.Add(node);
			if (node.HasChildNodes)
			{
				for (int i=0;i<node.ChildNodes.Count;i++)
				{
					if (node.ChildNodes[i].NodeType == XmlNodeType.Element)
					{
						XmlElement xe = (XmlElement)node.ChildNodes[i];
						
						treeWalk(xe,ref al);
					}
				}
			}
		}
		
	}
}
