// Read/Write demo: the jobs its non-WPF classes carry, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Control_RWdemo.HelperClasses;
using Control_RWdemo.Settings;
using SharedClasses;
using Xunit;
using XML = microsensys.DevTools.Serializer.XML;

public class ReadWriteDemoTests
{
    /// <summary>
    /// Builds one read/write field. RWLength is taken from the number of bytes, so the declared
    /// length always matches ContentBytes.
    /// </summary>
    static ControlInfo Field(string title, DataTypeEnum type, int from, string text, params byte[] bytes) =>
        new ControlInfo { OperationTitle = title, DataType = type, RWFrom = from, RWLength = bytes.Length, Contents = text, ContentBytes = bytes };

    [Fact]
    public void WriteLogListsEveryFieldAndSurvivesTheXmlFile()
    {
        // The log is a WRITE of dataset 3. Its two fields sit at offsets 0 and 4.
        var log = new XmlLoggingInfo("v1.1.7", 42, 0x0B, "E0 04 01", "ISO15693") { OperationType = "WRITE", DatasetNumber = 3 };
        // Only one lock flag is given for two fields. 258 is 0x102, so the Serial bytes are 00 00
        // 01 02.
        log.SetFieldInfo(new[] { Field("Serial", DataTypeEnum.num_uint, 0, "258", 0, 0, 1, 2), Field("Name", DataTypeEnum.data_string_UTF8, 4, "Ab\0\x03", 0x41, 0x62, 0, 3) },
            new[] { true });

        // A GUID in the file name keeps parallel or repeated runs apart.
        string path = Path.Combine(Path.GetTempPath(), "ReadWriteDemoTests_" + Guid.NewGuid().ToString("N") + ".xml");
        Assert.True(XML.SaveToXML(path, log));
        Assert.True(XML.LoadFromXML(path, out XmlLoggingInfo back));
        File.Delete(path);

        // The header values are checked together as one tuple. DatasetNumber is unsigned.
        Assert.Equal(("v1.1.7", 42, "E0 04 01", 3u), (back.INITtoolVersion, back.ReaderID, back.TransponderID, back.DatasetNumber));
        // Type prefixes num_/data_ are stripped, trailing NUL/0x03 leave the text but not the hex,
        // and a field past the end of the lock flags takes the last flag read.
        Assert.Equal(new[] { ("Serial", "uint", 0, 4, "00000102", "258", true), ("Name", "string_UTF8", 4, 4, "41620003", "Ab", true) },
            back.WrittenContent.Select(f => (f.Description, f.DataType, f.FromPosition, f.Length, f.HexRepresentation, f.Content, f.Locked)));
    }

    [Fact]
    public void CharReplacementMapsTextToBytesAndBack()
    {
        var settings = new CharReplaceSettings();
        // The value "0x7B" is written as hex text, so the rule writes the byte 0x7B rather than
        // the characters themselves.
        settings.ListToReplace.Add(new CharReplaceSettings.CharReplace { CharInput = "ä", ToWrite = "0x7B" });
        settings.ListToReplace.Add(new CharReplaceSettings.CharReplace { CharInput = "ö", ToWrite = "|" });

        // A hex rule writes its byte, a text rule the rule's first character, other characters themselves.
        Assert.Equal(new byte[] { 0x7B, (byte)'|', (byte)'x' }, settings.GetBytesToWriteASCII("äöx"));
        // The reverse mapping is expected to turn 0x7B back into "ä" and '|' back into "ö", so
        // text survives a write and a read.
        Assert.Equal("äöx", settings.GetUiTextASCII(new byte[] { 0x7B, (byte)'|', (byte)'x' }));
    }

    [Fact]
    public void RwListIsSavedAndLoadedWithTheSettings()
    {
        // A unique app name gives a settings folder of its own, so no earlier Settings.xml can be
        // loaded by mistake.
        string app = "ReadWriteDemoTests_" + Guid.NewGuid().ToString("N");
        var saved = new RWDemoSettings { SavedMode = RwDemoDataMode.RAW, LastSelectedDataset = 2 };
        // A RAW-mode field with DataTypeEnum.NONE, two bytes starting at offset 8.
        saved.ListOfControlInfo.Add(Field("Block", DataTypeEnum.NONE, 8, "0A0B", 0x0A, 0x0B));
        saved.Datasets.Add(new InitToolDataset { DatasetNumber = 1, ContentList = { "A", "B" } });
        Assert.True(XML.SaveSettings.Save(app, saved));

        Assert.True(XML.SaveSettings.Load(app, out RWDemoSettings loaded));
        Assert.Equal((RwDemoDataMode.RAW, 2u), (loaded.SavedMode, loaded.LastSelectedDataset));
        ControlInfo field = loaded.ListOfControlInfo.Single();
        // Convert.ToHexString gives uppercase hex with no separators, so the bytes 0x0A 0x0B
        // compare as "0A0B", and RWLength is 2.
        Assert.Equal(("Block", 8, 2, "0A0B"), (field.OperationTitle, field.RWFrom, field.RWLength, Convert.ToHexString(field.ContentBytes)));
        Assert.Equal(new[] { "A", "B" }, loaded.Datasets.Single().ContentList);
    }
}
