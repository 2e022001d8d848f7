/*
 * Loads reference and review data from files beside the tests, or from temporary XML, and checks
 * lookups, result limits, element forms, document order and a missing attribute.
 */
using System;
using System.IO;
using System.Text;
using HumanJapaneseClient.engine;
using Xunit;

public class EngineTests
{
    private static string DataFile(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
    }

    /// <summary>
    /// Each call leaves a new temp file holding the given XML, for a manager that reads from a
    /// path.
    /// </summary>
    private static string TempFile(string xml)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, xml);
        return path;
    }

    [Fact]
    public void ReferenceTermsAndDictionaryItemsAreFound()
    {
        ReferenceItemManager manager = new ReferenceItemManager(DataFile("reference.xml"));

        // The padded, mixed-case id must still match, so exact search ignores surrounding spaces
        // and case.
        DictionaryReferenceItem neko = Assert.IsType<DictionaryReferenceItem>(manager.SearchExact("  NeKo "));
        Assert.Equal("cat", neko.Meaning);
        Assert.Equal("noun", neko.PartOfSpeech);
        Assert.IsType<ReferenceItem>(manager.SearchExact("hiragana"));
        Assert.Null(manager.SearchExact("inu"));
        // Near search matches a case-insensitive start of the id; "HIRA" finds only hiragana.
        Assert.Equal(new[] { "hiragana" }, Array.ConvertAll(manager.SearchNear("HIRA"), item => item.ID));
    }

    [Fact]
    public void SearchNearReturnsAtMostFifteen()
    {
        StringBuilder xml = new StringBuilder("<reference>");
        // Twenty ids from ka0 to ka19 all start with "ka", more than the limit, so near search
        // must stop at MaxSearchResults.
        for (int i = 0; i < 20; i++)
            xml.Append("<term id=\"ka" + i + "\" title=\"t\" meaning=\"m\" />");
        xml.Append("<term id=\"ki\" title=\"t\" meaning=\"m\" /></reference>");
        ReferenceItemManager manager = new ReferenceItemManager(TempFile(xml.ToString()));

        Assert.Equal(ReferenceItemManager.MaxSearchResults, manager.SearchNear("ka").Length);
        // The extra "ki" term shows that near search does not return the "ka" terms for "ki".
        Assert.Single(manager.SearchNear("ki"));
    }

    [Fact]
    public void EntriesWithEndTagsAreRead()
    {
        // A term element and a di element with part, both written with end tags, must read like
        // empty-element tags.
        ReferenceItemManager manager = new ReferenceItemManager(TempFile(
            "<reference><term id=\"kana\" title=\"t\" meaning=\"m\"></term><di id=\"inu\" title=\"t\" meaning=\"dog\" part=\"noun\"></di></reference>"));

        Assert.Equal("m", manager.SearchExact("kana").Meaning);
        Assert.Equal("dog", manager.SearchExact("inu").Meaning);
    }

    [Fact]
    public void ReviewItemsAreReadInDocumentOrder()
    {
        ReviewManager manager = new ReviewManager(DataFile("review.xml"));

        Assert.Equal(2, manager.AllItems.Count);
        Assert.Equal("review1", manager.AllItems[0].ID);
        Assert.Equal("review2", manager.AllItems[1].ID);
        Assert.Equal(manager.AllItems[0].Name, manager.AllItems[0].ToString());
        // Width comes from the attribute as a number.
        Assert.Equal(640, manager.AllItems[0].Width);
    }

    [Fact]
    public void ReviewWithoutWidthThrows()
    {
        string path = TempFile("<reviews><review id=\"r\" name=\"n\" url=\"u\" height=\"1\" /></reviews>");

        // A review with no width attribute must fail loading with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => new ReviewManager(path));
    }
}
