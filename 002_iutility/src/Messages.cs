/*
 * Loads message texts from an XML file into a static DataMap, looks them up by key with an
 * optional placeholder fill, and shows them in message boxes. Load must run before Get, Clear or
 * Show, since the map is null until then.
 */
using System;
namespace iutility
{
	public class Messages
	{
		public enum MessageType {
			Information
		}
		static DataMap dmMsg;

		/// <param name="sFilePath">FilePath for Load. ex) messages.xml</param>
		public static void Load(string sFilePath)
		{
			dmMsg = new DataMap();
			System.Xml.XmlDocument msgDoc = new System.Xml.XmlDocument();
			msgDoc.XmlResolver = null;
			msgDoc.Load(sFilePath);
			
			// Each child of the root is a group, and each of its children becomes one entry keyed
			// by element name, with its text as the value. Comments are skipped at both levels.
			System.Xml.XmlNodeList messages = msgDoc.DocumentElement.ChildNodes;
			foreach(System.Xml.XmlNode message in messages){
				if (!message.NodeType.Equals(System.Xml.XmlNodeType.Comment)){
					foreach(System.Xml.XmlNode node in message.ChildNodes){
						if(!node.NodeType.Equals(System.Xml.XmlNodeType.Comment))
						dmMsg.SetParam(node.Name, node.InnerText);
					}
				}
			}
		}
		
		
		/// <param name="sKey">ex) ISTCM2002D </param>
		public static string Get(string sKey)
		{
			return dmMsg.GetStrParam(sKey);
		}
		
		/// <param name="sKey">ex) ISTCM2002D </param>
		public static string Get(string sKey, string ReplaceString)
		{
			// The pattern is greedy and stays on one line, so it spans from the first % to the
			// last. "File %1% not found" with "a.txt" gives "File a.txt not found", but "%a% and
			// %b%" is replaced as one piece. A $ in ReplaceString is read as a substitution token
			// by Regex.Replace.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\%.+\\%");
			
			string sMsg = dmMsg.GetStrParam(sKey);
			
			return regex.Replace(sMsg, ReplaceString);
		}
		
		public static void Clear()
		{
			dmMsg.Clear();
		}
		
		public static System.Windows.Forms.DialogResult Show(string msgId,System.Windows.Forms.MessageBoxButtons buttons,System.Windows.Forms.MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(Get(msgId),
			                                            "iClip Form Processor",
			                                            buttons,
			                                            icon);
		}
		public static System.Windows.Forms.DialogResult Show(string msgId, string ReplaceString,System.Windows.Forms.MessageBoxButtons buttons,System.Windows.Forms.MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(Get(msgId,ReplaceString),
			                                            "iClip Form Processor",
			                                            buttons,
			                                            icon);
		}
	}
}
