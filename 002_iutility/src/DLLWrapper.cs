/*
 * Reads and edits shared settings for the CAD session. Text style and linetype names come from the
 * working AutoCAD drawing through transactions, and the style lookup also adds three styles when
 * they are missing. Polyline widths and text heights are elements of one XML config file under
 * GblVal.AppPath. Add appends an element, Update and Remove rebuild the whole entry list inside
 * its container element, and Get reloads the file into a static item list, falling back to
 * built-in defaults when loading fails. AppPath must be set first, and AddSupportPath puts it on
 * the application's support path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

using Autodesk.AutoCAD.ApplicationServices;

using System.Xml;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace iutility 
{
    public static class DLLWrapper
    {

        #region High level functions
        /// <summary>
        /// Collects every non-empty text style name from the working database, then makes sure
        /// styles named Arial, Isocp and Isocp2 exist. It creates any whose name is absent,
        /// ignoring case, and the commit at the end keeps them, so calling this can edit the
        /// drawing. The returned list holds the existing names in table order, followed by any
        /// created ones.
        /// </summary>
        public static List<string> GetTextStyleList()
        {
            List<string> list = new List<string>();
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            SymbolTable sym;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                sym = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as SymbolTable;

                foreach (ObjectId textId in sym)
                {
                    TextStyleTableRecord textStyle = tr.GetObject(textId, OpenMode.ForRead) as TextStyleTableRecord;
                    if (textStyle.Name != null && textStyle.Name != string.Empty)
                    {
                        list.Add(textStyle.Name);
                    }
                }


                // The check runs against the collected names, so an existing style called "ARIAL"
                // counts as present and no second one is made.
                if (list.Where(s => s.ToLower() == "arial").ToArray().Length == 0)
                {
                    // Adding a record needs the table open for write. The new record is added to
                    // the table first and then registered with the transaction, so the commit
                    // writes it.
                    sym.UpgradeOpen();
                    TextStyleTableRecord textStyle = new TextStyleTableRecord();
                    textStyle.Name = "Arial";
                    sym.Add(textStyle);
                    // A text size of 0 leaves the height unfixed in the style, so each text object
                    // using it sets its own height.
                    textStyle.TextSize = 0;
                    textStyle.FileName = "arial.ttf";
                    list.Add(textStyle.Name);
                    tr.AddNewlyCreatedDBObject(textStyle, true);
                }

                if (list.Where(s => s.ToLower() == "isocp").ToArray().Length == 0)
                {
                    sym.UpgradeOpen();
                    TextStyleTableRecord textStyle = new TextStyleTableRecord();
                    textStyle.Name = "Isocp";
                    sym.Add(textStyle);
                    textStyle.TextSize = 0;
                    textStyle.FileName = "isocp.shx";
                    list.Add(textStyle.Name);
                    tr.AddNewlyCreatedDBObject(textStyle, true);
                }

                if (list.Where(s => s.ToLower() == "isocp2").ToArray().Length == 0)
                {
                    sym.UpgradeOpen();
                    TextStyleTableRecord textStyle = new TextStyleTableRecord();
                    textStyle.Name = "Isocp2";
                    sym.Add(textStyle);
                    textStyle.FileName = "isocp2.shx";
                    textStyle.TextSize = 0;
                    list.Add(textStyle.Name);
                    tr.AddNewlyCreatedDBObject(textStyle, true);
                }

                // Without this commit, the created styles would be discarded when the transaction
                // is disposed.
                tr.Commit();
            }
            return list;
        }

        /// <summary>
        /// Read-only counterpart of GetTextStyleList: lists every non-empty linetype name in the
        /// working database in table order and creates nothing.
        /// </summary>
        public static List<string> GetLineTypeList()
        {
            List<string> list = new List<string>();
            Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                SymbolTable sym = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as SymbolTable;

                foreach (ObjectId ltId in sym)
                {
                    LinetypeTableRecord lineType = tr.GetObject(ltId, OpenMode.ForRead) as LinetypeTableRecord;
                    if (lineType.Name != null && lineType.Name != string.Empty)
                    {
                        list.Add(lineType.Name);
                    }
                }
                tr.Commit();
            }
            return list;
        }

        /// <summary>
        /// Removes every PlineWidth whose Id matches case-insensitively, and returns false on any
        /// failure. The value argument is not read. Entries without an Id attribute (the built-in
        /// widths) are kept.
        /// </summary>
        public static bool RemovePlineW(string Id, string value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");

                // GetElementsByTagName finds PlineWidth elements anywhere in the file. The
                // survivors are kept as raw markup, one per line, in their original order.
                XmlNodeList plineWNodeList = doc.GetElementsByTagName("PlineWidth");

                StringBuilder xmlList = new StringBuilder();
                foreach (XmlNode plineWNode in plineWNodeList)
                {
                    // Example with Id "ABC": an element whose Id is "abc" is dropped, while one
                    // with Id "abd" or with no Id attribute is kept.
                    if (plineWNode.Attributes["Id"] == null || plineWNode.Attributes["Id"].Value.ToLower() != Id.ToLower())
                    {
                        xmlList.AppendLine(plineWNode.OuterXml);
                    }
                }
                // A fresh copy of the file is loaded and the first PlineWidths element's content
                // is replaced by the rebuilt markup. If the file has no PlineWidths element, the
                // indexer gives null, the assignment throws, and the catch returns false before
                // anything is saved.
                XmlDocument outputDoc = new XmlDocument();
                outputDoc.XmlResolver = null;
                outputDoc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList plineWNodes = outputDoc.GetElementsByTagName("PlineWidths");
                plineWNodes[0].InnerXml = xmlList.ToString();
                outputDoc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the content of every PlineWidth whose Id matches, ignoring case, to newvalue and
        /// rewrites the list into the first PlineWidths element. It returns false on any exception,
        /// such as a missing file or no container. Entries without an Id are copied through
        /// unchanged, and an Id that matches nothing still rewrites and saves the file unchanged in
        /// content.
        /// </summary>
        public static bool UpdatePlineW(string Id, string newvalue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");

                XmlNodeList plineWNodeList = doc.GetElementsByTagName("PlineWidth");

                StringBuilder xmlList = new StringBuilder();
                foreach (XmlNode plineWNode in plineWNodeList)
                {
                    if (plineWNode.Attributes["Id"] != null)
                    {
                        if (plineWNode.Attributes["Id"].Value.ToLower() == Id.ToLower())
                        {
                            // InnerXml parses newvalue as markup, so a plain number such as 0.35
                            // becomes the element's text. A value with a stray "<" or "&" throws,
                            // and the method returns false.
                            plineWNode.InnerXml = newvalue;
                        }
                    }
                    xmlList.AppendLine(plineWNode.OuterXml);
                }
                XmlDocument outputDoc = new XmlDocument();
                outputDoc.XmlResolver = null;
                outputDoc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList plineWNodes = outputDoc.GetElementsByTagName("PlineWidths");
                plineWNodes[0].InnerXml = xmlList.ToString();
                outputDoc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a custom width element, with a fresh GUID as Id and the value as its text, to
        /// the first PlineWidths element, then saves. There is no try block, so a missing file or
        /// container reaches the caller as an exception. Nothing is compared with existing entries,
        /// so adding the same width twice stores two elements.
        /// </summary>
        public static void AddPlineW(string value)
        {
            // A value equal to this literal, ignoring case, returns at once and leaves the file
            // untouched.
            if (value.ToLower() == "redigera / tabort") return;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
            XmlNodeList plineWidths = doc.GetElementsByTagName("PlineWidths");
            XmlNode plineWidthsNode = plineWidths[0];
            // Guid.ToString gives the lowercase hyphenated form, which matches how GetPlineWList
            // lowercases Ids and how Update and Remove compare them ignoring case.
            plineWidthsNode.InnerXml = plineWidthsNode.InnerXml + "<PlineWidth isCustom=\"true\" Id=\"" + System.Guid.NewGuid().ToString() + "\" >" + value + "</PlineWidth>";
            doc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");

        }

        /// <summary>
        /// Replaced by a new list on each GetPlineWList call and left holding the last result; it
        /// is null until the first call.
        /// </summary>
        public static List<PlineWItem> currentPlineWList { get; set; }
        /// <summary>
        /// Turns each PlineWidth element into a PlineWItem, using its text for both display and
        /// value and its isCustom attribute for IsCustom. Id is set, lowercased, only when the
        /// element has one. Any exception while loading, including an element without isCustom,
        /// switches to the built-in list in the catch block.
        /// </summary>
        public static List<PlineWItem> GetPlineWList()
        {
            currentPlineWList = new List<PlineWItem>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList plineWNodeList = doc.GetElementsByTagName("PlineWidth");
                foreach (XmlNode plineWnode in plineWNodeList)
                {
                    PlineWItem item = new PlineWItem();
                    item.DisplayMember = plineWnode.InnerXml;
                    item.ValueMember = plineWnode.InnerXml;
                    item.IsCustom = plineWnode.Attributes["isCustom"].Value.ToLower() == "true";
                    if (plineWnode.Attributes["Id"] != null) {
                        item.Id = plineWnode.Attributes["Id"].Value.ToLower();
                    }
                    currentPlineWList.Add(item);
                }
            }
            catch (Exception e)
            {
                // The fallback holds 29 widths, none custom and none with an Id, so Remove and
                // Update cannot match them. Every one carries isCustom, so this loop does not
                // throw on the attribute read.
                XmlDocument defaultsDoc = new XmlDocument();
                string defaultsXml="<configuration><PlineWidths><PlineWidth isCustom=\"false\">0</PlineWidth><PlineWidth isCustom=\"false\">0.1</PlineWidth><PlineWidth isCustom=\"false\">0.2</PlineWidth><PlineWidth isCustom=\"false\">0.3</PlineWidth><PlineWidth isCustom=\"false\">0.4</PlineWidth><PlineWidth isCustom=\"false\">0.5</PlineWidth><PlineWidth isCustom=\"false\">0.6</PlineWidth><PlineWidth isCustom=\"false\">0.7</PlineWidth><PlineWidth isCustom=\"false\">0.8</PlineWidth><PlineWidth isCustom=\"false\">0.9</PlineWidth><PlineWidth isCustom=\"false\">1</PlineWidth><PlineWidth isCustom=\"false\">2</PlineWidth><PlineWidth isCustom=\"false\">3</PlineWidth><PlineWidth isCustom=\"false\">4</PlineWidth><PlineWidth isCustom=\"false\">5</PlineWidth><PlineWidth isCustom=\"false\">6</PlineWidth><PlineWidth isCustom=\"false\">7</PlineWidth><PlineWidth isCustom=\"false\">8</PlineWidth><PlineWidth isCustom=\"false\">9</PlineWidth><PlineWidth isCustom=\"false\">10</PlineWidth><PlineWidth isCustom=\"false\">20</PlineWidth><PlineWidth isCustom=\"false\">30</PlineWidth><PlineWidth isCustom=\"false\">40</PlineWidth><PlineWidth isCustom=\"false\">50</PlineWidth><PlineWidth isCustom=\"false\">60</PlineWidth><PlineWidth isCustom=\"false\">70</PlineWidth><PlineWidth isCustom=\"false\">80</PlineWidth><PlineWidth isCustom=\"false\">90</PlineWidth><PlineWidth isCustom=\"false\">100</PlineWidth></PlineWidths></configuration>";

                defaultsDoc.LoadXml(defaultsXml);
                XmlNodeList plineWNodeList = defaultsDoc.GetElementsByTagName("PlineWidth");
                foreach (XmlNode plineWnode in plineWNodeList)
                {
                    PlineWItem item = new PlineWItem();
                    item.DisplayMember = plineWnode.InnerXml;
                    item.ValueMember = plineWnode.InnerXml;
                    item.IsCustom = plineWnode.Attributes["isCustom"].Value.ToLower() == "true";
                    if (plineWnode.Attributes["Id"] != null)
                    {
                        item.Id = plineWnode.Attributes["Id"].Value.ToLower();
                    }
                    currentPlineWList.Add(item);
                }

            }

            return currentPlineWList;
        }

        /// <summary>
        /// Drops every TextHeight whose DisplayText equals displaytext, ignoring case, and writes
        /// the rest into the first TextHeights element, returning false on any exception. Every
        /// TextHeight must have a DisplayText attribute; otherwise reading it throws and nothing is
        /// saved.
        /// </summary>
        public static bool RemoveTextHeight(string displaytext)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");

                XmlNodeList textHeightNodeList = doc.GetElementsByTagName("TextHeight");

                StringBuilder xmlList = new StringBuilder();
                foreach (XmlNode textHeightNode in textHeightNodeList)
                {
                    string nodeText = textHeightNode.Attributes["DisplayText"].Value;
                    if (displaytext.ToLower() != nodeText.ToLower())
                    {
                        xmlList.AppendLine(textHeightNode.OuterXml);
                    }
                }
                // As in RemovePlineW, the rebuilt markup replaces the container's content in a
                // freshly loaded copy, so TextHeight elements found anywhere in the file end up
                // inside the first TextHeights element.
                XmlDocument outputDoc = new XmlDocument();
                outputDoc.XmlResolver = null;
                outputDoc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList textHeights = outputDoc.GetElementsByTagName("TextHeights");
                textHeights[0].InnerXml = xmlList.ToString();
                outputDoc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the value and the display text of every TextHeight whose DisplayText matches,
        /// ignoring case, then rewrites the list the same way RemoveTextHeight does. Returns false
        /// on any exception.
        /// </summary>
        public static bool UpdateTextHeight(string displaytext, string value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");

                XmlNodeList textHeightNodeList = doc.GetElementsByTagName("TextHeight");
 
                StringBuilder xmlList = new StringBuilder();
                foreach (XmlNode textHeightNode in textHeightNodeList)
                {
                    string nodeText = textHeightNode.Attributes["DisplayText"].Value;
                    if (displaytext.ToLower() == nodeText.ToLower()){
                        textHeightNode.InnerXml = value;
                        // The label is rebuilt from the new value with dots turned into commas:
                        // "2.5" gives "Texthöjd 2,5 mm". The value "3" gives "Texthöjd 3 mm",
                        // without the ",0" that the built-in labels carry.
                        string displayTXT = "Texthöjd " + value.Replace(".", ",") + " mm";
                        textHeightNode.Attributes["DisplayText"].Value = displayTXT;
                    }
                    xmlList.AppendLine(textHeightNode.OuterXml);
                }
                XmlDocument outputDoc = new XmlDocument();
                outputDoc.XmlResolver = null;
                outputDoc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList textHeights = outputDoc.GetElementsByTagName("TextHeights");
                textHeights[0].InnerXml = xmlList.ToString();
                outputDoc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a custom TextHeight with the given display text and value, unless the value
        /// parses to a built-in height or displaytext equals the literal checked below. Like
        /// AddPlineW, it has no try block and does not look for an existing entry with the same
        /// text.
        /// </summary>
        public static void AddTextHeight(string displaytext, string value)
        {
            // These are the seven heights of the built-in list in GetTextHeightList. Both "2,5"
            // and "2.5" parse to 2.5 and add nothing. A value that cannot be parsed comes back as
            // 0, matches none of them, and is written as given.
            if (GblVal.ConvertToDoubleQ(value) == 1.8 || GblVal.ConvertToDoubleQ(value) == 2.5
                || GblVal.ConvertToDoubleQ(value) == 3 || GblVal.ConvertToDoubleQ(value) == 3.5
                || GblVal.ConvertToDoubleQ(value) == 5 || GblVal.ConvertToDoubleQ(value) == 7
                || GblVal.ConvertToDoubleQ(value) == 10)
            { }
            else
            {
                if (displaytext.ToLower() == "redigera / tabort") return;

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList textHeights = doc.GetElementsByTagName("TextHeights");
                XmlNode textHeightsNode = textHeights[0];
                textHeightsNode.InnerXml = textHeightsNode.InnerXml + "<TextHeight isCustom=\"true\" DisplayText=\"" + displaytext + "\">" + value + "</TextHeight>";
                doc.Save(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
            }

        }

        /// <summary>
        /// Refreshed by each GetTextHeightList call as a side effect. The method returns the
        /// DataMap, while this list carries the IsCustom flags that the map does not.
        /// </summary>
        public static List<HeightItem> currentHeightList { get; set; }
        /// <summary>
        /// Reads every TextHeight into both a DataMap keyed by display text and a HeightItem list,
        /// with each item's value read back from the map. On any exception it uses the seven
        /// built-in heights instead.
        /// </summary>
        public static DataMap GetTextHeightList()
        {
            DataMap dm = new DataMap();
            currentHeightList = new List<HeightItem>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(GblVal.AppPath + "\\IxdeRoBRANDLTLine.config");
                XmlNodeList textHeightNodeList = doc.GetElementsByTagName("TextHeight");
                foreach (XmlNode textHeightnode in textHeightNodeList)
                {
                    string displayText = textHeightnode.Attributes["DisplayText"].Value;
                    dm[displayText] = textHeightnode.InnerXml;
                    HeightItem item = new HeightItem();
                    item.DisplayMember = displayText;
                    item.ValueMember = dm.GetStrParam(displayText);
                    item.IsCustom = textHeightnode.Attributes["isCustom"].Value.ToLower() == "true";
                    currentHeightList.Add(item);
                }
            }
            catch(Exception e){
                XmlDocument defaultsDoc = new XmlDocument();
                string defaultsXml = "<configuration><TextHeights><TextHeight DisplayText=\"Texthöjd 1,8 mm\">1.8</TextHeight><TextHeight DisplayText=\"Texthöjd 2,5 mm\">2.5</TextHeight><TextHeight DisplayText=\"Texthöjd 3,0 mm\">3</TextHeight><TextHeight DisplayText=\"Texthöjd 3,5 mm\">3.5</TextHeight><TextHeight DisplayText=\"Texthöjd 5,0 mm\">5</TextHeight><TextHeight DisplayText=\"Texthöjd 7,0 mm\">7</TextHeight><TextHeight DisplayText=\"Texthöjd 10,0 mm\">10</TextHeight></TextHeights></configuration>";
                defaultsDoc.LoadXml(defaultsXml);
                XmlNodeList textHeightNodeList = defaultsDoc.GetElementsByTagName("TextHeight");
                foreach (XmlNode textHeightnode in textHeightNodeList)
                {
                    string displayText = textHeightnode.Attributes["DisplayText"].Value;
                    dm[displayText] = textHeightnode.InnerXml;
                    HeightItem item = new HeightItem();
                    item.DisplayMember = displayText;
                    item.ValueMember = dm.GetStrParam(displayText);
                    // The built-in elements have no isCustom attribute, so the flag is set
                    // directly; reading the attribute here would throw.
                    item.IsCustom = false;
                    currentHeightList.Add(item);
                }

            }
            
            return dm;
        }

        /// <summary>
        /// Passes the host's COM application object to the private overload. If fetching that
        /// object throws, a message box reports it and false is returned.
        /// </summary>
        public static bool AddSupportPath()
        {
            try{
                return AddSupportPath(Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication);
            }catch(Exception e){
                MessageBox.Show("Error AddSupportPath() " + e.Message + " " + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reaches Preferences.Files.SupportPath through late-bound reflection calls on the COM
        /// object. The path is a semicolon-separated string, and AppPath is appended only when no
        /// entry equals it exactly and case-sensitively. Example: "A;B" with AppPath "P" becomes
        /// "A;B;P", but an existing entry "p" or "P\" is not a match, so "P" is still added.
        /// </summary>
        static bool AddSupportPath(object acadObject)
        {
            try
            {
                object preferences = acadObject.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acadObject, null);
                object files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
                string pathCollection = (string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null);
                if (!pathCollection.Split(';').Contains(GblVal.AppPath))
                {
                    pathCollection = pathCollection + ";" + GblVal.AppPath;
                    files.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, null, files, new object[] { pathCollection });
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error AddSupportPath(object) " + e.Message + " " + e.StackTrace);
                return false;
            }
            return true;
        }
        #endregion

    }

    
    /// <summary>
    /// One text-height choice from GetTextHeightList: the label shown, the value string, and
    /// whether the entry is marked custom.
    /// </summary>
    public class HeightItem
    {
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool IsCustom { get; set; }
    }

    /// <summary>
    /// One polyline-width choice from GetPlineWList. Id is the lowercased Id attribute and stays
    /// null for entries without one.
    /// </summary>
    public class PlineWItem
    {
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool IsCustom { get; set; }
        public string Id { get; set; }
    }
}
