/*
 * Reads an XML file whose root element is Chipset into a dictionary that maps each Chip element's
 * id attribute to its usechip attribute. Only direct child elements named Chip are read, and other
 * nodes are skipped.
 */
using System.Collections.Generic;
using System.Xml;

namespace App
{
	/// <summary>
	/// ＸＭＬ形式で、各Chipのどれに
	/// </summary>
	class ChipsetMap
	{
		public System.Collections.Generic.Dictionary<int, int> Map
		{
			get { return m_Map; }
		}
		System.Collections.Generic.Dictionary<int, int> m_Map = new System.Collections.Generic.Dictionary<int, int>();


		public ChipsetMap( string filePath )
		{
			System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched during
			// Load.
			xmldoc.XmlResolver = null;
			xmldoc.Load( filePath );

			// 1行目がルートだが…
			System.Xml.XmlNode root = xmldoc[ "Chipset" ];

			foreach( System.Xml.XmlNode node in root )
			{
				if( node.NodeType != System.Xml.XmlNodeType.Element )
					continue;
				if( node.Name != "Chip" )
					continue;

				System.Xml.XmlElement chipm = (System.Xml.XmlElement)node;

				// 登録処理
				int chip = int.Parse( chipm.Attributes.GetNamedItem( "id" ).Value );
				// A missing attribute makes GetNamedItem return null, which fails at .Value. A
				// non-numeric value makes int.Parse throw.
				int usechip = int.Parse( chipm.Attributes.GetNamedItem( "usechip" ).Value );

				// Dictionary.Add throws if two Chip elements share an id.
				m_Map.Add( chip, usechip );
			}
		}
	}
}
