using System;
using System.Xml;
using EPO;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Text.RegularExpressions;
using EPO.UI;


namespace EPOWSMetastorm
{
    public class WS
    {
        /// <summary>
        /// Builds an XML fragment from tab-separated query results. Element names come from the
        /// SELECT list in SQL, and values come from Data, one line per record. Values are escaped, so
        /// markup in a value stays text.
        /// </summary>
        public static string CreateXMLfromTable(string TableName, string RowName, string SQL, string Data)
        {
            string retval = "";
            ArrayList fields;
            ArrayList records;
            string prefix;
            string postfix;
            string postfix_prefix;
            ArrayList record;
            // The column order in the SELECT list must match the cell order in each data line,
            // because both are read by the same index col.
            fields = ParseSQL(SQL);
            records = ParseData(Data);
            retval = "";
            //defining Table--------------------------------------------------
            if (TableName != "")
            {
                retval = "<" + TableName + ">";
            }
            //rows by records------------------------------------------
            for (int row = 0; row <= records.Count - 1; row++)
            {
                record = (ArrayList)records[row];
                //Add Row to XML
                retval = retval + "<" + RowName.Trim() + ">";
                //define initial values for item cicle
                prefix = "";
                postfix = "";
                postfix_prefix = "";
                //Creates columns by fields-------------------
                for (int col = 0; col <= record.Count - 1; col++)
                {
                    //Parsing Header for COMPLEX (optional) TYPES----------------
                    if (fields[col].ToString().Trim().IndexOf("#") > -1)
                    {
                        string[] header = fields[col].ToString().Split('#');
                        //non repetitive PREFIX(ES), only open the table type before start
                        prefix = "<" + header[0].Trim() + ">";
                        // POSTFIX(ES) and POSTFIX PREFIX, allways need to be ser, after the last item inserted in complex type
                        postfix = "</" + header[0].Trim() + ">";
                        // An empty postfix_prefix means no group is open yet, so the group element
                        // is opened only before its first member.
                        if (postfix_prefix == "")
                        {
                            retval += prefix;
                        }
                        retval = retval + "<" + header[1].Trim() + ">";
                        //Add the value to the field
                        retval += System.Security.SecurityElement.Escape(record[col].ToString().Trim());
                        retval = retval + "</" + header[1].Trim() + ">";
                        //check for the last record of table type, before switch tio the new type // must see the next field
                        string[] last;
                        //we have to initialize cos its compains in case of nonexistance.
                        last = new string[2]; last[0] = "";
                        if (col + 1 < record.Count)
                        {
                            last = fields[col + 1].ToString().Split('#');
                        }
                        // The group is closed when the next field belongs to another group or is a
                        // plain column. Only adjacent columns of the same group share one wrapper.
                        if ((col == record.Count - 1) | (last[0].Trim() != header[0].Trim()))
                        {
                            retval += postfix;
                            postfix_prefix = "";
                        }
                        else
                        {
                            postfix_prefix = header[0];
                        }
                    }
                    else
                    {
                        //isimple type
                        retval = retval + "<" + fields[col].ToString().Trim() + ">";
                        //Add the value to the field
                        retval += System.Security.SecurityElement.Escape(record[col].ToString().Trim());
                        retval = retval + "</" + fields[col].ToString().Trim() + ">";
                    }
                }
                retval = retval + "</" + RowName.Trim() + ">";
            }
            //End Defining Table
            if (TableName != "")
            {
                retval = retval + "</" + TableName.Trim() + ">";
            }
            return retval;
        }
        /// <summary>
        /// Splits on '\n' into rows and on tab into cells, with every cell trimmed. Line
        /// breaks at the end are dropped first, so they add no row. A '\r' before the '\n' is
        /// removed by the trim.
        /// </summary>
        private static ArrayList ParseData(string Data)
        {
            string data = Data.TrimEnd('\r', '\n');
            ArrayList columns = new ArrayList();
            ArrayList rows = new ArrayList();
            string[] row = data.Split('\n');
            string[] cell;
            for (int i = 0; i <= row.Length - 1; i++)
            {
                cell = row[i].Split('\t');
                columns = new ArrayList();
                for (int j = 0; j <= cell.Length - 1; j++)
                {
                    columns.Add(cell[j].Trim());
                }
                rows.Add(columns);
            }
            return rows;
            
        }
        /// <summary>
        /// Takes the text between the first SELECT and the first word FROM, and splits it on commas
        /// into column names.
        /// </summary>
        private static ArrayList ParseSQL(string SQL)
        {
            int start;
            int end;
            string text;
            System.Collections.ArrayList fields = new ArrayList();
            start = SQL.ToUpper().IndexOf("SELECT");
            end = Regex.Match(SQL, @"\bFROM\b", RegexOptions.IgnoreCase).Index;
            // The value 6 is the length of "SELECT". The search is case-insensitive, but SELECT
            // must come before FROM.
            text = SQL.Substring(start + 6, end - start - 6).Trim();
            string[] columns = text.Split(',');
            for(int i=0;i<= columns.Length-1;i++)
            {
                text = columns[i];
                // For an alias, only the text after " AS" and a space is kept. For example, "t.ID AS OrderId"
                // gives " OrderId", and the caller trims it.
                start = text.ToUpper().IndexOf(" AS ");
                if (start != -1)
                {
                    text = text.Substring(start + 3);
                }
                fields.Add(text);

            }
            return fields;
        }
        /// <summary>
        /// Removing '\r' first lets CRLF and LF input both give clean lines. Returns null when
        /// InputText is null.
        /// </summary>
        public static string[] SPLIT(string InputText)
        {
            try
            {
                string CleanedInput = InputText.Replace("\r", string.Empty);
                string[] RetVal = CleanedInput.Split('\n');
                return RetVal;
            }
            catch
            {
                return null;
            }
        }

        ///Created to respons dataset on specific WS by its XML-PATH
        public static string[,] CreateArray(string ResponseXML, string Path)
        {
            try
            {
                int InnerCountLevel1;
                int InnerCountLevel2;
                string[,] RetVal;
                string tempStr;
                ResponseXML = ClassSharedFunctions.ConvertToHTML_back(ResponseXML);
                // The default SAP RFC namespace is rebound to the m0 prefix, and every other
                // default namespace to a. XPath 1.0 cannot address unprefixed elements in a
                // default namespace.
                ResponseXML = ResponseXML.Replace("xmlns=\"urn:sap-com:document:sap:rfc:functions\"", "xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"");
                ResponseXML = ResponseXML.Replace("xmlns=", "xmlns:a=");
                // A trailing slash would make the XPath expression invalid, so it is removed.
                if (Path.EndsWith("/"))
                {
                    Path = Path.Substring(0, Path.Length - 1);
                }
                XmlDocument srcDOC;
                srcDOC = new XmlDocument();
                srcDOC.LoadXml(ResponseXML);
                XmlNode ResponseNode = null;
                XmlNamespaceManager myns;
                myns = new XmlNamespaceManager(srcDOC.NameTable);
                myns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                myns.AddNamespace("SOAP", "http://schemas.xmlsoap.org/soap/envelope/");
                myns.AddNamespace("asx", "http://www.sap.com/abapxml");
                myns.AddNamespace("m0", "urn:sap-com:document:sap:rfc:functions");
                myns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                myns.AddNamespace("a", "http://tempuri.org");
                // Adds every namespace declared on the root element and inside the response, so the
                // prefixes used in Path resolve against it.
                RecursiveNamespaceFind(srcDOC, ref myns);
                for (int i = 0; i <= srcDOC.ChildNodes.Count - 1; i++)
                {
                    RecursiveNamespaceFind(srcDOC.ChildNodes[i], ref myns);
                }
                XmlNodeList SelectedNodes;
                SelectedNodes = srcDOC.SelectNodes(Path, myns);
                if (SelectedNodes.Count == 0)
                {
                    return null;
                }
                ResponseNode = SelectedNodes[0];
                InnerCountLevel1 = ResponseNode.ChildNodes.Count;
                // The column count comes from the first row only. Further children of a later row
                // are not read, and a cell that a shorter row lacks, or that fails, stays null.
                InnerCountLevel2 = ResponseNode.ChildNodes[0].ChildNodes.Count;
                RetVal = new string[InnerCountLevel1, InnerCountLevel2];
                for (int i = 0; i <= InnerCountLevel1 - 1; i++)
                {
                    int columnShift = 0;
                    for (int j = 0; j <= InnerCountLevel2 - 1; j++)
                    {
                        try
                        {
                            // An empty element gives an empty string, not null.
                            if (ResponseNode.ChildNodes[i].ChildNodes[j].HasChildNodes == false)
                            {
                                RetVal[i, j + columnShift] = "";
                                continue;
                            }
                            // A text first child marks a plain value. Any other first child is
                            // treated as a nested element that is spread across columns.
                            if (ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[0].Name == "#text")
                            {
                                //Simple type                                
                                tempStr = ResponseNode.ChildNodes[i].ChildNodes[j].InnerText;
                                RetVal[i, j + columnShift] = tempStr;
                                continue;
                            }
                            else
                            {
                                //complex type, add width to the table in size of element                              
                                int subcount1 = ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes.Count - 1;
                                if (RetVal.GetLength(1) < (InnerCountLevel2 + columnShift + subcount1))
                                { RetVal = ResizeArray(RetVal, InnerCountLevel1, InnerCountLevel2 + columnShift + subcount1); }
                                // columns after a nested element move right by the width it added
                                int subShift = 0;
                                for (int k = 0; k <= ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes.Count - 1; k++)
                                {
                                    try
                                    {
                                        if (ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].HasChildNodes == false)
                                        {
                                            RetVal[i, j + columnShift + k + subShift] = "";
                                            continue;
                                        }
                                        if (ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes[0].Name == "#text")
                                        {
                                            //simple type
                                            tempStr = ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].InnerText;
                                            RetVal[i, j + columnShift + k + subShift] = tempStr;
                                            continue;
                                        }
                                        else
                                        {
                                            //complex type, add width to the table in size of element                              
                                            int subcount2 = ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes.Count - 1;
                                            if (RetVal.GetLength(1) < (InnerCountLevel2 + columnShift + subcount1 + subShift + subcount2))
                                            { RetVal = ResizeArray(RetVal, InnerCountLevel1, InnerCountLevel2 + columnShift + subcount1 + subShift + subcount2); }
                                            for (int l = 0; l <= ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes.Count - 1; l++)
                                            {
                                                try
                                                {
                                                    if (ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes[l].HasChildNodes == false)
                                                    {
                                                        RetVal[i, j + columnShift + k + subShift + l] = "";
                                                        continue;
                                                    }
                                                    if (ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes[l].ChildNodes[0].Name == "#text")
                                                    {
                                                        //simple type
                                                        tempStr = ResponseNode.ChildNodes[i].ChildNodes[j].ChildNodes[k].ChildNodes[l].InnerText;
                                                        RetVal[i, j + columnShift + k + subShift + l] = tempStr;
                                                    }
                                                }
                                                catch (Exception exp)
                                                {
                                                    // A failed cell stays null, so the table keeps its
                                                    // shape and no error text passes as a value.
                                                    RetVal[i, j + columnShift + k + subShift + l] = null;
                                                    continue;
                                                }
                                            }
                                            subShift += subcount2;
                                        }

                                    }
                                    catch (Exception exp)
                                    {
                                        RetVal[i, j + columnShift + k + subShift] = null;
                                        continue;
                                    }
                                }
                                columnShift += subcount1 + subShift;
                            }

                        }
                        catch (Exception exp)
                        {
                            RetVal[i, j + columnShift] = null;
                            continue;
                        }
                    }
                }

                return RetVal;
            }
            catch (Exception exp)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns a new array of size newX by newY and copies the overlapping area. New cells stay
        /// null, and cells outside the new bounds are dropped.
        /// </summary>
        public static string[,] ResizeArray(Array oldArray, int newX, int newY)
        {
            string[,] newArray = new string[newX, newY];
            for (int x = 0; x < Math.Min(oldArray.GetLength(0), newX); x++)
            {
                for (int y = 0; y < Math.Min(oldArray.GetLength(1), newY); y++)
                {
                    newArray[x, y] = (string)oldArray.GetValue(x, y);
                }
            }
            return newArray;
        }
        //Creates array of values retrieved from the xml path from the template and value from the response xml
        public static string[] Reparse(string TemplateXML, string ResponseXML)
        {
            try
            {
                string[] ReturnString;
                //count of created items
                int k = 0;
                // Starts with 99 slots, and ClearValues doubles them whenever a pair would not fit.
                string[] pairs = new string[99];
                TemplateXML = TemplateXML.Replace("xmlns=\"urn:sap-com:document:sap:rfc:functions\"", "xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"");
                ResponseXML = ResponseXML.Replace("xmlns=\"urn:sap-com:document:sap:rfc:functions\"", "xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"");
                TemplateXML = TemplateXML.Replace("xmlns=", "xmlns:a=");
                ResponseXML = ResponseXML.Replace("xmlns=", "xmlns:a=");
                XmlDocument srcDOC;
                XmlDocument destDOC;
                srcDOC = new XmlDocument();
                destDOC = new XmlDocument();
                srcDOC.LoadXml(TemplateXML);
                destDOC.LoadXml(ResponseXML);
                XmlNamespaceManager myns;
                myns = new XmlNamespaceManager(srcDOC.NameTable);
                myns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                myns.AddNamespace("SOAP", "http://schemas.xmlsoap.org/soap/envelope/");
                myns.AddNamespace("asx", "http://www.sap.com/abapxml");
                myns.AddNamespace("m0", "urn:sap-com:document:sap:rfc:functions");
                myns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                myns.AddNamespace("a", "http://tempuri.org");
                XmlNode TemplateNode = null;
                RecursiveNamespaceFind(destDOC, ref myns);
                for (int i = 0; i <= destDOC.ChildNodes.Count - 1; i++)
                {
                    RecursiveNamespaceFind(destDOC.ChildNodes[i], ref myns);
                }
                // The search starts at the SOAP body when the template has one, and otherwise at
                // the document root.
                TemplateNode = srcDOC.SelectSingleNode("/soap:Envelope/soap:Body", myns);
                if (TemplateNode == null)
                {
                    TemplateNode = srcDOC.SelectSingleNode("/");
                }
                ClearValues(TemplateNode, ref pairs, ref k, destDOC, myns);
                // Only the k filled slots are copied, so the result length is always even.
                ReturnString = new string[k];
                for (int i = 0; i <= k - 1; i++)
                {
                    ReturnString[i] = pairs[i];
                }
                return ReturnString;
            }
            catch (Exception exp)
            {
                return null;
            }
        }
        /// <summary>
        /// Registers each attribute of each element as a prefix, with the attribute value as the
        /// URI. The search descends only into elements that carry no attributes.
        /// </summary>
        private static XmlNode RecursiveNamespaceFind(XmlNode input, ref XmlNamespaceManager mynamespace)
        {
            //Creates all prefixes possible defined in xml header to work with XPath with 'select'
            try
            {
                for (int i = 0; i <= input.ChildNodes.Count - 1; i++)
                {
                    if ((input.ChildNodes[i].Attributes != null) && (input.ChildNodes[i].Attributes.Count > 0))
                    {
                        for (int k = 0; k <= input.ChildNodes[i].Attributes.Count - 1; k++)
                        {
                            // AddNamespace is used for every attribute, not only xmlns ones. A
                            // plain attribute also becomes a prefix named after its local name.
                            mynamespace.AddNamespace(input.ChildNodes[i].Attributes[k].LocalName, input.ChildNodes[i].Attributes[k].Value);

                        }
                    }
                    else if (input.ChildNodes[i].ChildNodes.Count >= 1)
                    {
                        RecursiveNamespaceFind(input.ChildNodes[i], ref mynamespace);
                    }
                }

                return input;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Walks the template and records a pair for each leaf whose text contains both '[' and
        /// ']'. Other text is treated as a constant and skipped.
        /// </summary>
        private static XmlNode ClearValues(XmlNode input, ref string[] arrayValue, ref int k, XmlDocument ResponseXMLDocument, XmlNamespaceManager mynamespace)
        {
            //control method - it defines if the template value is variable or constant
            //constant values do not pass to the response xml so there is lack of information
            //variable is enclosed in square brackets eg. [ORDER-NUMBER]
            //when was found the value is getted from the same path from the response xml
            //the reulst is array where on even positions is the variable name and on odd position is the value itself 
            try
            {
                int count = input.ChildNodes.Count;
                string valueTemp;

                for (int i = 0; i <= count - 1; i++)
                {
                    // A node counts as a leaf when it is empty or its first child is text. Mixed
                    // content is not walked further.
                    if (input.ChildNodes[i].HasChildNodes == false || input.ChildNodes[i].ChildNodes[0].Name == "#text")
                    {
                        if ((input.ChildNodes[i].InnerText.IndexOf("[") > -1) && (input.ChildNodes[i].InnerText.IndexOf("]") > -1))
                        {
                            //variable and tag
                            valueTemp = input.ChildNodes[i].InnerText;
                            // Every bracket is removed, so "[ORDER]" becomes "ORDER".
                            valueTemp = valueTemp.Replace("[", "");
                            valueTemp = valueTemp.Replace("]", "");
                            if (k + 2 > arrayValue.Length)
                            {
                                Array.Resize(ref arrayValue, arrayValue.Length * 2);
                            }
                            arrayValue[k] = valueTemp;
                            arrayValue[k + 1] = FindValue(input.ChildNodes[i], ResponseXMLDocument, mynamespace);
                            k = k + 2;


                        }
                    }
                    else
                    {
                        if (input.ChildNodes[i].ChildNodes.Count >= 1)
                        {
                            ClearValues(input.ChildNodes[i], ref arrayValue, ref k, ResponseXMLDocument, mynamespace);
                        }
                    }
                }
                return input;
            }
            catch (Exception exp)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds an absolute path from the qualified names of the template node's ancestors, for
        /// example /soap:Envelope/soap:Body/m0:Order/NUMBER. It then reads the first node at that
        /// path in the response.
        /// </summary>
        private static string FindValue(XmlNode node,XmlDocument ResponseXMLDocument, XmlNamespaceManager mynamespace)
        {
            try
            {
                XmlNode current;
                current = node;
                string path;
                path = "";
                ArrayList names = new System.Collections.ArrayList();
                // The walk stops at the document node, so the path starts at the root element.
                while (current != null)
                {
                    if (current.Name != "#document")
                    {
                        names.Add(current.Name);
                        current = current.ParentNode;
                    }
                    else
                    {
                        current = null;
                    }
                }
                for (int i = names.Count -1 ; i >= 0; i--)
                {
                    path = path + "/" + names[i];
                }
                XmlNode ReturnNode;
                ReturnNode = ResponseXMLDocument.SelectSingleNode(path,mynamespace);
                // When the path is missing from the response, or cannot be read, the value is null.
                return ReturnNode.InnerText;
            }
            catch (Exception exp)
            {
                return null;
            }
         }
     }
}
