/*
 * Tests the WS string and XML helpers against small envelopes built in code. Orders wraps item
 * bodies in one fixed response, and Row copies a single row of a 2-D result so it can be compared
 * with a flat array. The cases cover element naming from a select list, line splitting, and
 * CreateArray on plain and escaped input, including nesting and other prefixes. They also cover
 * null results for a missing node or malformed XML, resizing, and Reparse pairing placeholders
 * with response values.
 */
using System;
using Xunit;

namespace EPOWSMetastorm.Tests
{
    public class WSTests
    {
        /// <summary>
        /// The {0} slot is filled by string.Format with the item elements. OrdersPath, unlike the
        /// path in the example program, ends in a slash.
        /// </summary>
        const string Envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<m0:GetOrdersResponse xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"><ORDERS>{0}</ORDERS>"
            + "</m0:GetOrdersResponse></soap:Body></soap:Envelope>";
        const string OrdersPath = "/soap:Envelope/soap:Body/m0:GetOrdersResponse/ORDERS/";

        static string Orders(params string[] items)
        {
            // Joining with "</item><item>" and then wrapping gives one item per argument:
            // Orders("a", "b") yields <item>a</item><item>b</item>, and no arguments yield one
            // empty item.
            return string.Format(Envelope, "<item>" + string.Join("</item><item>", items) + "</item>");
        }

        static string[] Row(string[,] table, int row)
        {
            string[] cells = new string[table.GetLength(1)];
            for (int col = 0; col < cells.Length; col++)
            {
                cells[col] = table[row, col];
            }
            return cells;
        }

        [Fact]
        public void CreateXMLfromTable_NamesElementsFromSelectList()
        {
            // The alias after AS names the element. Addr#Street and Addr#City share the Addr
            // group, so both land inside a single Addr element.
            string sql = "select t.ID AS OrderId, Addr#Street, Addr#City, Name from Orders t";
            // Rows here end in CRLF, while the example program uses bare LF; cells are split on
            // tabs.
            string data = "1\tMain 1\tBrno\tAlice\r\n2\tHigh 2\tPraha\tBob";
            Assert.Equal("<ORDERS><item><OrderId>1</OrderId><Addr><Street>Main 1</Street><City>Brno</City></Addr><Name>Alice</Name></item>"
                + "<item><OrderId>2</OrderId><Addr><Street>High 2</Street><City>Praha</City></Addr><Name>Bob</Name></item></ORDERS>",
                WS.CreateXMLfromTable("ORDERS", "item", sql, data));
            // An empty root name leaves out the wrapper, so only the row elements appear.
            Assert.Equal("<row><A><X>1</X></A><B><Y>2</Y></B></row>",
                WS.CreateXMLfromTable("", "row", "SELECT A#X, B#Y FROM T", "1\t2"));
            // a group first in the list, markup in values, ASSET and VALID_FROM columns, FROM on a new line
            Assert.Equal("<row><Addr><Street>A&amp;B</Street><City>Brno</City></Addr><ASSET_ID>&lt;7&gt;</ASSET_ID><VALID_FROM>2026</VALID_FROM></row>",
                WS.CreateXMLfromTable("", "row", "SELECT Addr#Street, Addr#City, ASSET_ID, VALID_FROM\nFROM T", "A&B\tBrno\t<7>\t2026"));
        }

        [Fact]
        public void SPLIT_SplitsCrLfAndLfLines()
        {
            // Both CRLF and bare LF break lines, so "a\r\nb\nc" gives three items.
            Assert.Equal(new[] { "a", "b", "c" }, WS.SPLIT("a\r\nb\nc"));
            // Null input gives null, not an empty array.
            Assert.Null(WS.SPLIT(null));
        }

        [Fact]
        public void CreateArray_ReadsRowsPlainOrEscaped()
        {
            string response = Orders("<ID>1</ID><NAME>Alice</NAME><ADDR><STREET>Main 1</STREET><CITY>Brno</CITY></ADDR>",
                "<ID>2</ID><NAME></NAME><ADDR><STREET>High 2</STREET><CITY>Praha</CITY></ADDR>");
            // The ampersand is escaped first so the entities added next are not escaped twice.
            // This is the mirror of ConvertToHTML_back, which restores the ampersand last.
            string escaped = response.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
            foreach (string input in new[] { response, escaped })
            {
                string[,] table = WS.CreateArray(input, OrdersPath);
                Assert.Equal(new[] { "1", "Alice", "Main 1", "Brno" }, Row(table, 0));
                // An empty element gives an empty string, not null.
                Assert.Equal(new[] { "2", "", "High 2", "Praha" }, Row(table, 1));
            }

            // a nested element before other columns, and one a level down
            string[,] shifted = WS.CreateArray(Orders("<ID>1</ID><ADDR><STREET>Main 1</STREET><CITY>Brno</CITY></ADDR><NAME>Alice</NAME>",
                "<ID>2</ID><ADDR><STREET>High 2</STREET><CITY>Praha</CITY></ADDR><NAME>Bob</NAME>"), OrdersPath);
            // Nested children are flattened in document order, so ADDR's fields sit between ID and
            // NAME.
            Assert.Equal(new[] { "1", "Main 1", "Brno", "Alice" }, Row(shifted, 0));
            Assert.Equal(new[] { "2", "High 2", "Praha", "Bob" }, Row(shifted, 1));
            string[,] deep = WS.CreateArray(Orders("<ID>1</ID><ADDR><GEO><LAT>49</LAT><LON>16</LON></GEO><CITY>Brno</CITY></ADDR><NAME>Alice</NAME>"), OrdersPath);
            // Two levels down, LAT and LON come before CITY, giving five columns for one item.
            Assert.Equal(new[] { "1", "49", "16", "Brno", "Alice" }, Row(deep, 0));

            // a prefix declared on the root element
            string[,] env = WS.CreateArray(Orders("<ID>1</ID>").Replace("soap:", "env:").Replace("xmlns:soap", "xmlns:env"),
                OrdersPath.Replace("soap:", "env:"));
            Assert.Equal(new[] { "1" }, Row(env, 0));
        }

        [Fact]
        public void CreateArray_ReturnsNullForNoNodeOrBadXml()
        {
            // A path that matches no node gives null.
            Assert.Null(WS.CreateArray(Orders("<ID>1</ID>"), "/soap:Envelope/soap:Body/m0:GetOrdersResponse/MISSING"));
            // XML that is not well formed, here an unclosed root, also gives null rather than an
            // exception.
            Assert.Null(WS.CreateArray("<soap:Envelope>", OrdersPath));
        }

        [Fact]
        public void ResizeArray_KeepsOverlap()
        {
            // Going from 2 x 2 to 3 x 1 keeps only the first column of the old rows, and the added
            // row holds null.
            string[,] resized = WS.ResizeArray(new string[,] { { "a", "b" }, { "c", "d" } }, 3, 1);
            Assert.Equal(new[] { "a" }, Row(resized, 0));
            Assert.Equal(new[] { "c" }, Row(resized, 1));
            Assert.Equal(new string[] { null }, Row(resized, 2));
        }

        [Fact]
        public void Reparse_PairsVariablesWithResponseValues()
        {
            string template = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<m0:Order xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"><NUMBER>[ORDER-NUMBER]</NUMBER><TYPE>ZOR</TYPE>"
                + "<PARTNER><CUSTOMER>[CUSTOMER]</CUSTOMER></PARTNER><STATUS>[STATUS]</STATUS></m0:Order></soap:Body></soap:Envelope>";
            // The STATUS element is removed from the response, so its path has nothing to read.
            string response = template.Replace("[ORDER-NUMBER]", "4711").Replace("[CUSTOMER]", "Alice")
                .Replace("<STATUS>[STATUS]</STATUS>", "");
            string[] pairs = WS.Reparse(template, response);
            // a path missing from the response gives no value
            Assert.Equal(new[] { "ORDER-NUMBER", "4711", "CUSTOMER", "Alice", "STATUS", null }, pairs);
            // a prefix declared on the root element
            Assert.Equal(new[] { "ORDER-NUMBER", "4711", "CUSTOMER", "Alice", "STATUS", null },
                WS.Reparse(template.Replace("soap:", "env:").Replace("xmlns:soap", "xmlns:env"),
                    response.Replace("soap:", "env:").Replace("xmlns:soap", "xmlns:env")));

            // more than 49 variables
            string many = "<R>";
            // Builds fifty elements V0 to V49, each holding its own bracketed placeholder.
            for (int i = 0; i < 50; i++)
            {
                many += "<V" + i + ">[V" + i + "]</V" + i + ">";
            }
            // Stripping the brackets makes each response value equal its variable name. Pair i
            // sits at indexes 2i and 2i+1, so the fiftieth pair, i = 49, is at 98 and 99.
            string[] all = WS.Reparse(many + "</R>", many.Replace("[", "").Replace("]", "") + "</R>");
            Assert.Equal(new[] { "V49", "V49" }, new[] { all[98], all[99] });
        }
    }
}
