// Plays the workflow engine's part: its server scripts call the library's public static methods.
using System;
using EPOWSMetastorm;

class Program
{
    static void Main()
    {
        Console.WriteLine("Engine folder: " + Register.LoadMetastormFolder());
        Console.WriteLine("Database type: " + Register.LoadMetastormDatabaseType());

        // Takes a root name, a row element name, a select list and rows of tab-separated cells.
        // Per the tests, an AS alias names the element, and a column like Addr#Street becomes
        // Street nested in Addr.
        Console.WriteLine("XML: " + WS.CreateXMLfromTable("ORDERS", "item",
            "SELECT o.ID AS OrderId, Addr#Street, Addr#City FROM Orders o", "1\tMain 1\tBrno\n2\tHigh 2\tPraha"));

        Console.WriteLine("Lines: " + string.Join(" | ", WS.SPLIT("first\r\nsecond\nthird")));

        // The response is held HTML-escaped. The tests expect CreateArray to read it the same as
        // plain markup.
        string response = "&lt;soap:Envelope xmlns:soap=&quot;http://schemas.xmlsoap.org/soap/envelope/&quot;&gt;&lt;soap:Body&gt;"
            + "&lt;m0:Response xmlns:m0=&quot;urn:sap-com:document:sap:rfc:functions&quot;&gt;&lt;ORDERS&gt;"
            + "&lt;item&gt;&lt;ID&gt;1&lt;/ID&gt;&lt;ADDR&gt;&lt;STREET&gt;Main 1&lt;/STREET&gt;&lt;CITY&gt;Brno&lt;/CITY&gt;&lt;/ADDR&gt;&lt;NAME&gt;Alice&lt;/NAME&gt;&lt;/item&gt;"
            + "&lt;item&gt;&lt;ID&gt;2&lt;/ID&gt;&lt;ADDR&gt;&lt;STREET&gt;High 2&lt;/STREET&gt;&lt;CITY&gt;Praha&lt;/CITY&gt;&lt;/ADDR&gt;&lt;NAME&gt;Bob&lt;/NAME&gt;&lt;/item&gt;"
            + "&lt;/ORDERS&gt;&lt;/m0:Response&gt;&lt;/soap:Body&gt;&lt;/soap:Envelope&gt;";
        // Each child of the node at this path becomes a row, with nested elements flattened in
        // document order, so the columns here are ID, STREET, CITY, NAME.
        string[,] table = WS.CreateArray(response, "/soap:Envelope/soap:Body/m0:Response/ORDERS");
        Print("Table:", table);
        // Only the overlapping cells are kept: the 2 x 4 table becomes 3 x 2, so CITY and NAME are
        // dropped and the third row is null.
        Print("Resized to 3 x 2:", WS.ResizeArray(table, 3, 2));

        string template = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + "<m0:Order xmlns:m0=\"urn:sap-com:document:sap:rfc:functions\"><NUMBER>[ORDER-NUMBER]</NUMBER><TYPE>ZOR</TYPE></m0:Order>"
            + "</soap:Body></soap:Envelope>";
        // Each bracketed placeholder in the first document yields its name, then the value at the
        // same path in the second. Names and values alternate, which is why the loop steps by two,
        // giving ORDER-NUMBER = 4711.
        string[] pairs = WS.Reparse(template, template.Replace("[ORDER-NUMBER]", "4711"));
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Console.WriteLine("Reparse: " + pairs[i] + " = " + pairs[i + 1]);
        }
    }

    static void Print(string title, string[,] table)
    {
        Console.WriteLine(title);
        for (int row = 0; row < table.GetLength(0); row++)
        {
            string[] cells = new string[table.GetLength(1)];
            for (int col = 0; col < cells.Length; col++)
            {
                // Cells never filled, such as rows added by ResizeArray, are null, so they print
                // as a marker.
                cells[col] = table[row, col] ?? "(null)";
            }
            Console.WriteLine("  " + string.Join(" | ", cells));
        }
    }
}
