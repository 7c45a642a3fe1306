/*
 * xUnit tests for the DRAVARIO.EtlUtil helpers: Config reading, the Debug log, the DOM, row and
 * field-collection wrappers that exchange TransField values, data sets built from XML and from
 * parameter lists, SQL text assembly, response documents, reading a URL and the Xml node helpers.
 * A Utilities instance and a list of two parameters feed several cases. Tests that need files get
 * a new folder from TestFolder.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using DRAVARIO.EtlUtil;
using Xunit;

public class EtlUtilTests
{
    /// <summary>
    /// xUnit creates a new test-class instance for each test, so no state in util carries from one
    /// test to the next.
    /// </summary>
    private readonly Utilities util = new Utilities();

    private static XmlDocument Load(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    /// <summary>
    /// Name has Type String and Qty has Type NonString; the tests expect a string column and a long
    /// column from these, and field keys NAME and QTY.
    /// </summary>
    private static readonly XmlDocument Parameters = Load("<Params><Param Id=\"1\" Type=\"String\" Data=\"Name\"/><Param Id=\"2\" Type=\"NonString\" Data=\"Qty\"/></Params>");

    [Fact]
    public void ConfigReadsItemsFromTheUtilitiesFolder()
    {
        // The argument becomes the configuration read by LoadFromFile; GetItem takes a slash path
        // and is expected to return "" for a missing item.
        string folder = TestFolder.CreateWindir("<Database><Name>ship</Name></Database>");
        Config config = new Config();
        config.LoadFromFile();
        Assert.Equal("ship", config.GetItem("Database/Name"));
        Assert.Equal("", config.GetItem("Database/Missing"));
        Assert.Equal("ship", config.GetItemValue(config.GetItemNode("Database"), "Name"));

        // Overwriting DRAVARIO.config without UtilitiesPath and then deleting it checks the two
        // ways that finding the utilities folder can fail.
        File.WriteAllText(Path.Combine(folder, "DRAVARIO.config"), "<Configuration><DbConnect /></Configuration>");
        Assert.Contains("DbConnect/UtilitiesPath", Assert.ThrowsAny<Exception>(() => config.LoadFromFile()).Message);
        File.Delete(Path.Combine(folder, "DRAVARIO.config"));
        Assert.Contains("Could not find the \"DB Connect\" path", Assert.ThrowsAny<Exception>(() => config.LoadFromFile()).Message);
    }

    private static Debug CreateLog(out string log)
    {
        // The log sits in its own new folder, so the archive check sees only this test's files.
        log = Path.Combine(TestFolder.Create(), "etl.log");
        Debug debug = new Debug();
        debug.SetLogFileName(log);
        return debug;
    }

    [Fact]
    public void DebugLogsTimestampedLinesAndArchivesLargeLogs()
    {
        string log;
        Debug debug = CreateLog(out log);
        // A 100001-byte log is expected to be moved whole to name.archive when the name is set
        // again, so the new log starts empty.
        File.WriteAllText(log, new string('x', 100001));
        debug.SetLogFileName(log);
        Assert.Equal(100001, new FileInfo(log + ".archive").Length);

        debug.WriteLine("first");
        // With Enable false, Write and WriteLine are expected to log nothing, while the error
        // calls still write; WriteError adds no stamp or newline, so its text starts the next
        // line.
        debug.Enable = false;
        debug.Write("hidden");
        debug.WriteLine("hidden");
        debug.WriteError("error ");
        debug.WriteErrorLine("second");
        string[] lines = File.ReadAllLines(log);
        Assert.Equal(2, lines.Length);
        // A stamped line starts with "[", some text, " - ", digits and "]".
        Assert.Matches(@"^\[.+ - \d+\] first$", lines[0]);
        Assert.Matches(@"^error \[.+ - \d+\] ERROR: second$", lines[1]);
    }

    [Fact]
    public void DomWrapperReadsAndWritesFieldsByName()
    {
        XmlDocument doc = Load("<Envelope><Body><Shipment><Id Type=\"Key\">5</Id><Piece><W>1</W></Piece><Piece><W>2</W></Piece></Shipment></Body></Envelope>");
        string log;
        DomWrapper dom = new DomWrapper();
        dom.SetDebugObject(CreateLog(out log));
        dom.SetScriptFileName("map.js");
        // Names are resolved from the Shipment node: Piece/2/W picks the second Piece, giving 2,
        // and Body/Shipment/Id, a path that starts above the node, is also expected to find 5.
        dom.SetDom(doc.SelectSingleNode("//Shipment"));

        TransField id = (TransField)dom.GetData("Id");
        Assert.Equal("5 Key", id.Value + " " + id.Attrib);
        Assert.Equal("2", ((TransField)dom.GetData("Piece/2/W")).Value);
        Assert.Equal("5", ((TransField)dom.GetData("Body/Shipment/Id")).Value);
        // An unknown name returns an empty value and a null Attrib instead of throwing, and logs a
        // message that names the file set by SetScriptFileName.
        TransField missing = (TransField)dom.GetData("Nothing");
        Assert.Equal("", missing.Value);
        Assert.Null(missing.Attrib);
        Assert.Contains("In [map.js] transformation script, the field name \"Nothing\"", File.ReadAllText(log));

        TransField shipped = (TransField)dom.GetField();
        // A DateTime is expected to be written as year-month-day-hour:minute without seconds:
        // 10:20:30 on 4 March 2005 becomes 2005-03-04-10:20.
        shipped.Value = new DateTime(2005, 3, 4, 10, 20, 30);
        dom.SetData("Shipped", shipped);
        Assert.Equal("2005-03-04-10:20", doc.SelectSingleNode("//Shipment/Shipped").InnerText);
        // A TransField with no value adds no element and only logs a message about the null value.
        dom.SetData("Empty", new TransField());
        Assert.Null(doc.SelectSingleNode("//Empty"));
        Assert.Contains("\"Empty\" used in \"SetData\" call, has Null value", File.ReadAllText(log));
    }

    [Fact]
    public void RowWrapperConvertsByColumnType()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Count", typeof(short));
        table.Columns.Add("Total", typeof(long));
        table.Columns.Add("Weight", typeof(double));
        table.Columns.Add("Name", typeof(string));
        table.Columns.Add("When", typeof(DateTime));
        DataRow row = table.NewRow();
        table.Rows.Add(row);
        // The row is added to the table and put into edit mode before the wrapper writes to it.
        row.BeginEdit();
        RowWrapper wrapper = new RowWrapper();
        wrapper.SetRow(row);

        // The string "7" is expected to be stored as short 7 in the Int16 column, and GetData is
        // expected to return Key as the Attrib.
        wrapper.SetData("Count", new TransField { Value = "7", Attrib = "Key" });
        // Empty strings are expected to become 0 in the long and double columns, not DBNull.
        wrapper.SetData("Total", new TransField { Value = "" });
        wrapper.SetData("Weight", new TransField { Value = "" });
        wrapper.SetData("Name", new TransField { Value = "Ann" });
        TransField count = (TransField)wrapper.GetData("Count");
        Assert.Equal((short)7, count.Value);
        Assert.Equal("Key", count.Attrib);
        Assert.Equal(0L, row["Total"]);
        Assert.Equal(0.0, row["Weight"]);
        Assert.Equal("Ann", ((TransField)wrapper.GetData("Name")).Value);

        // A DateTime column is expected to be refused as not supported, and an unknown column name
        // fails for both SetData and GetData.
        Assert.Contains("is not supported", Assert.ThrowsAny<Exception>(() => wrapper.SetData("When", new TransField { Value = "x" })).Message);
        Assert.Contains("doesn't exist", Assert.ThrowsAny<Exception>(() => wrapper.SetData("Nope", new TransField())).Message);
        Assert.Contains("doesn't exist", Assert.ThrowsAny<Exception>(() => wrapper.GetData("Nope")).Message);
    }

    [Fact]
    public void FieldColWrapperFindsFieldsByUpperCaseName()
    {
        // The collection has one entry for each parameter; ValidateFieldCollection throws while
        // any field is still unset.
        Hashtable fields = util.CreateFieldCollectionForUpdate(Parameters.SelectNodes("//Param"));
        FieldColWrapper wrapper = new FieldColWrapper();
        wrapper.SetFieldCollection(fields);
        Assert.Contains("transformation for this action failed", Assert.ThrowsAny<Exception>(() => util.ValidateFieldCollection(fields)).Message);

        // Any case of a name reaches the same field: "name" and "QTY" set the entries that "Name"
        // reads back, and the count stays 2, so no entries are added.
        wrapper.SetData("name", new TransField { Value = "Ann" });
        wrapper.SetData("QTY", new TransField { Value = 2 });
        util.ValidateFieldCollection(fields);
        Assert.Equal("Ann", ((TransField)wrapper.GetData("Name")).Value);
        Assert.Equal(2, fields.Count);
        Assert.Contains("doesn't exist", Assert.ThrowsAny<Exception>(() => wrapper.GetData("Nope")).Message);
        Assert.Contains("doesn't exist", Assert.ThrowsAny<Exception>(() => wrapper.SetData("Nope", new TransField())).Message);
    }

    [Fact]
    public void ReadXmlToDataSetFlattensNamesAndMarksTheKey()
    {
        DataSet ds = new DataSet();
        DataTable table = ds.Tables.Add();
        // Column names join element names with underscores and number repeated elements, so the
        // third Piece and Extra have no column here.
        foreach (string column in new[] { "Shipment_Id", "Shipment_Piece_1", "Shipment_Piece_2" })
            table.Columns.Add(column);
        XmlDocument doc = Load("<Req><Shipment><Id Type=\"Key\">O'Neil</Id><Piece>a</Piece><Piece>b</Piece><Piece>c</Piece><Extra>z</Extra></Shipment></Req>");

        util.ReadXmlToDataSet(doc.DocumentElement, ref ds);
        ds.AcceptChanges();

        // Only the first two Piece values land in the row: O'Neil, a and b.
        Assert.Equal(new object[] { "O'Neil", "a", "b" }, table.Rows[0].ItemArray);
        // The key comes from the column marked Type="Key", and the apostrophe is doubled for SQL;
        // an empty quote argument leaves the column name bare.
        Assert.Equal("Shipment_Id = 'O''Neil'", util.FindSearchKey(ds, "Type", "Key", ""));
    }

    /// <summary>
    /// A data set built from the parameters, with one accepted row of the given values.
    /// </summary>
    private DataSet DataSetForUpdate(params object[] rows)
    {
        // rows holds pairs of Name and Qty, and each pair adds one row, so its length must be
        // even.
        DataSet ds = util.CreateDataSetForUpdate(Parameters.SelectNodes("//Param"));
        for (int i = 0; i < rows.Length; i += 2)
            ds.Tables[0].Rows.Add(rows[i], rows[i + 1]);
        // The rows are left in the Unchanged state before the code under test sees them.
        ds.AcceptChanges();
        return ds;
    }

    [Fact]
    public void DataSetForUpdateGivesTypedColumnsAndANumericSearchKey()
    {
        DataSet ds = DataSetForUpdate("Ann", 5L);
        Assert.Equal(typeof(string), ds.Tables[0].Columns["Name"].DataType);
        Assert.Equal(typeof(long), ds.Tables[0].Columns["Qty"].DataType);
        // Qty is marked as the key only here: the number 5 is expected without quotes and the
        // column name inside the given quote character; no column with Type=Other gives null.
        ds.Tables[0].Columns["Qty"].ExtendedProperties.Add("Type", "Key");
        Assert.Equal("\"Qty\" = 5", util.FindSearchKey(ds, "Type", "Key", "\""));
        Assert.Null(util.FindSearchKey(ds, "Type", "Other", ""));
    }

    [Fact]
    public void WritesShipmentAndPiecesXml()
    {
        // The second row has DBNull for Qty; the Shipment text Ann5 shows that only the first row
        // is written.
        XmlDocument shipment = util.WriteShipmentXml(DataSetForUpdate("Ann", 5L, "Bob", DBNull.Value));
        Assert.Equal("Ann5", shipment.SelectSingleNode("//Shipment").InnerText);

        XmlDocument doc = Load("<Shipment><ShipmentDetails><Weight>3</Weight></ShipmentDetails></Shipment>");
        // Every row becomes a Piece inside a new Pieces element placed before the existing
        // children, with NumberOfPieces set to the row count, 2, and DBNull written as an empty
        // element.
        util.WritePiecesXml(DataSetForUpdate("Ann", 5L, "Bob", DBNull.Value), doc);
        Assert.Equal("<Pieces><NumberOfPieces>2</NumberOfPieces><Piece><Name>Ann</Name><Qty>5</Qty></Piece><Piece><Name>Bob</Name><Qty></Qty></Piece></Pieces><Weight>3</Weight>",
            doc.SelectSingleNode("//ShipmentDetails").InnerXml);
    }

    [Fact]
    public void SetXmlFieldValuePicksOrCreatesTheNthSibling()
    {
        XmlElement root = Load("<Shipment />").DocumentElement;
        // A number in the path picks the nth element of that name and creates any that are
        // missing, so Piece/2 creates two Piece elements and Piece/1 then fills the first; a path
        // that starts with a number returns false.
        Assert.True(util.SetXmlFieldValue(root, "Piece/2/Id", "b"));
        Assert.True(util.SetXmlFieldValue(root, "Piece/1/Id", "a"));
        Assert.True(util.SetXmlFieldValue(root, "Address/City", "Porto"));
        Assert.True(util.SetXmlFieldValue(root, "Id", "s"));
        Assert.False(util.SetXmlFieldValue(root, "3/Id", "c"));
        Assert.Equal("<Piece><Id>a</Id></Piece><Piece><Id>b</Id></Piece><Address><City>Porto</City></Address><Id>s</Id>", root.InnerXml);
    }

    [Fact]
    public void InsertSqlParametersQuotesStringsAndChecksNumbers()
    {
        Hashtable fields = util.CreateFieldCollectionForUpdate(Parameters.SelectNodes("//Param"));
        fields["NAME"] = new TransField { Value = "O'Neil" };
        fields["QTY"] = new TransField { Value = "" };
        // The Params element itself is passed, not the list of Param nodes.
        XmlNodeList parameters = Parameters.SelectNodes("/Params");
        // Each ? is filled in parameter order: a String value goes inside the template's quotes
        // with its apostrophe doubled, and an empty NonString value becomes NULL.
        Assert.Equal("update t set name = 'O''Neil', qty = NULL", util.InsertSqlParameters("update t set name = '?', qty = ?", fields, parameters));
        fields["QTY"] = new TransField { Value = "2.5" };
        Assert.Equal("update t set name = 'O''Neil', qty = 2.5", util.InsertSqlParameters("update t set name = '?', qty = ?", fields, parameters));
        // A NonString value that is not a number is refused with the field's name instead of being
        // put into the SQL.
        fields["QTY"] = new TransField { Value = "1; drop table t" };
        Assert.Equal("Value of field Qty is not a valid number.", Assert.ThrowsAny<Exception>(() => util.InsertSqlParameters("?, ?", fields, parameters)).Message);
    }

    [Fact]
    public void BuildQueryStateAddsWhereOrAnd()
    {
        // The condition is appended after "where", or after "and" when the statement already has a
        // Where in any letter case.
        Assert.Equal("select * from t where a = 1", util.BuildQueryState("select * from t", "a = 1"));
        Assert.Equal("select * from t Where b = 2 and a = 1", util.BuildQueryState("select * from t Where b = 2", "a = 1"));
    }

    [Fact]
    public void ResponsesCarryStatusInTheDravarioNamespace()
    {
        // The root is expected to be named ns1: plus the given name, with MessageVersion 2 and a
        // ServiceHeader that has a MessageTime.
        XmlDocument response = util.GenerateResponseMessageBase("UpdateShipmentResponse", "0", "OK");
        Assert.Equal("http://www.dravario.com", response.DocumentElement.NamespaceURI);
        Assert.Equal("ns1:UpdateShipmentResponse", response.DocumentElement.Name);
        Assert.Equal("2", response.SelectSingleNode("//MessageVersion").InnerText);
        Assert.NotEmpty(response.SelectSingleNode("//Response/ServiceHeader/MessageTime").InnerText);

        // The given text is expected inside the fixed message "shipment with … is not found", with
        // code 1790.
        XmlDocument error = util.GenerateErrorResponse("Id 5");
        Assert.Equal("1790shipment with Id 5 is not found", error.SelectSingleNode("//Status").InnerText);

        // The element returned is FindShipmentResponse with Shipment as its last child, and
        // GetXmlDocument returns that element's owner document.
        XmlElement found = util.CreateXmlResponse();
        Assert.Equal("ns1:FindShipmentResponse", found.Name);
        Assert.Equal("Shipment", found.LastChild.Name);
        Assert.Same(found.OwnerDocument, util.GetXmlDocument(found));
    }

    [Fact]
    public void ReadFromURLReturnsTheBody()
    {
        // Binding port 0 lets the system choose a free port, and the probe is stopped so that
        // HttpListener can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/list/";
        probe.Stop();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(url);
            listener.Start();
            Task serve = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                // Accented text and a body over 10000 bytes check that the whole body is read and
                // decoded as UTF-8.
                byte[] body = Encoding.UTF8.GetBytes("São Tomé " + new string('r', 10000));
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            Assert.Equal("São Tomé " + new string('r', 10000), util.ReadFromURL(url));
            // Waiting on the server task passes on any exception it threw.
            serve.Wait();
        }
    }

    [Fact]
    public void XmlHelpersBuildAndReadNodes()
    {
        Xml xml = new Xml();
        XmlDocument doc = xml.CreateXmlDocument();
        xml.AppendChild(doc, xml.CreateElement(doc, "Root"));
        // CreatePath creates the missing elements under the root and returns the last one; the
        // same path again returns that node, and Shipment/City adds only City next to Address.
        XmlNode city = xml.CreatePath(doc, "Shipment/Address/City");
        xml.SetNodeInnerText(city, "Porto");
        xml.SetNodeAttribute((XmlElement)city, "Type", "Key");
        XmlNode first = xml.AddChild(xml.GetRootNode(doc), "First");
        // AddChild put First after Shipment; this moves it before the root's first child.
        xml.InsertBefore(xml.GetRootNode(doc), first, xml.GetNodeChild(xml.GetRootNode(doc), 0));
        // Removing a child name that is not present is expected to change nothing.
        xml.RemoveChild(xml.GetRootNode(doc), "Missing");

        Assert.Same(city, xml.CreatePath(doc, "Shipment/Address/City"));
        xml.CreatePath(doc, "Shipment/City");
        Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><Root><First /><Shipment><Address><City Type=\"Key\">Porto</City></Address><City /></Shipment></Root>", doc.OuterXml);
        Assert.Equal(2, xml.GetNodeChildrenCount(xml.GetRootNode(doc)));
        xml.RemoveChild(xml.GetRootNode(doc), "First");
        Assert.Equal("Porto", xml.GetNodeInnerText(xml.SelectSingleNode(doc, "//City")));

        string file = Path.Combine(TestFolder.Create(), "shipment.xml");
        // IsFileValid is false before the file exists and true once SaveXmlFile has written it.
        Assert.False(util.IsFileValid(file));
        util.SaveXmlFile(doc, file);
        Assert.True(util.IsFileValid(file));
    }
}
