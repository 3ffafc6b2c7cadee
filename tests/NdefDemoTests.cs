/*
 * Tests that the NDEF demo's write log and saved settings keep a message's records, bytes and
 * datasets through an XML file round trip. TwoRecordMessage gives both tests the same Text and URI
 * records.
 */
using System.IO;
using Control_NDEFdemo.HelperClasses;
using Control_NDEFdemo.Settings;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures.NFC.TLV_Blocks;
using microsensys.DevTools.Serializer;
using Xunit;
using static microsensys.DevTools.DataStructures.NFC.TLV_Blocks.NdefMessageTlv;

public class NdefDemoTests
{
    static NdefMessageTlv TwoRecordMessage()
    {
        NdefMessageTlv message = new NdefMessageTlv();
        message.AddRecord(NDEF_Record.GetWktTextRecord("en", "hello", false));
        message.AddRecord(NDEF_Record.GetWktUriRecord("https://example.com/x"));
        return message;
    }

    [Fact]
    public void WriteLogHoldsEveryRecordAndTheMessageBytesAndSurvivesTheXmlFile()
    {
        NdefMessageTlv message = TwoRecordMessage();
        XmlLoggingInfo log = new XmlLoggingInfo("v1.1.7", 42, 0x0B2B, "E0 04 01 02 03 04 05 06", "ISO 15693 - NFC Type 5");
        log.NdefMessage = new NdefMessageInfo(message);

        // The log's hex is expected to match the whole TLV: tag 0x03, length byte and both
        // records, as ToByteArray builds them.
        Assert.Equal(HEXString.FromByteArray(message.ToByteArray()), log.NdefMessage.HexRepresentation);
        Assert.Equal(new[] { "T", "U" }, log.NdefMessage.Records.ConvertAll(r => r.TypeInfo));
        Assert.Equal("hello", log.NdefMessage.Records[0].PayloadInfo);
        Assert.Equal("https://example.com/x", log.NdefMessage.Records[1].PayloadInfo);

        // A random temp file name keeps runs from overwriting each other's file.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
        Assert.True(XML.SaveToXML(path, log));
        Assert.True(XML.LoadFromXML(path, out XmlLoggingInfo back));
        File.Delete(path);
        // After reloading, the reader ID, the record count and the hex text must all come back
        // unchanged.
        Assert.Equal(42, back.ReaderID);
        Assert.Equal(2, back.NdefMessage.Records.Count);
        Assert.Equal(log.NdefMessage.HexRepresentation, back.NdefMessage.HexRepresentation);
    }

    [Fact]
    public void SavedStateRebuildsTheSameRecordsAndDatasets()
    {
        NdefDemoSettings settings = new NdefDemoSettings();
        settings.ListOfRecords.AddRange(TwoRecordMessage().GetRecords());
        // TNF 4 is the external type, so this is the record GetExternalTypeRecord("example.com",
        // "t", …) would build, here made directly with an empty id.
        settings.ListOfRecords.Add(new NDEF_Record(4, System.Text.Encoding.ASCII.GetBytes("example.com:t"), new byte[0], new byte[] { 1, 2, 3 }));
        settings.Datasets.Add(new SharedClasses.InitToolDataset { DatasetNumber = 1, ContentList = { "a", "b" } });
        settings.LastSelectedDataset = 1;

        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
        Assert.True(XML.SaveToXML(path, settings));
        Assert.True(XML.LoadFromXML(path, out NdefDemoSettings back));
        File.Delete(path);

        Assert.Equal(3, back.ListOfRecords.Count);
        for (int i = 0; i < 3; i++)
        {
            // The records are compared field by field, through their public fields Tnf, TypeBytes
            // and PayloadBytes.
            Assert.Equal(settings.ListOfRecords[i].Tnf, back.ListOfRecords[i].Tnf);
            Assert.Equal(settings.ListOfRecords[i].TypeBytes, back.ListOfRecords[i].TypeBytes);
            Assert.Equal(settings.ListOfRecords[i].PayloadBytes, back.ListOfRecords[i].PayloadBytes);
        }
        Assert.Equal(new[] { "a", "b" }, back.Datasets[0].ContentList);
        // LastSelectedDataset is unsigned, so the expected value is 1u.
        Assert.Equal(1u, back.LastSelectedDataset);
    }
}
