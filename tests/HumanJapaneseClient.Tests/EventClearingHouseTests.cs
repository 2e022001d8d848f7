/*
 * Drives EventClearingHouse with lesson link urls and direct calls, recording which event each
 * raises and with what arguments. Links are ref:id, figure:url~caption~width~height and
 * quiz:url~width~height~caption, with the caption percent-decoded. A recognized link returns true.
 * A bare prefix, or a prefix that does not start the url, returns false and raises nothing.
 */
using System;
using HumanJapaneseClient;
using Xunit;

public class EventClearingHouseTests
{
    [Fact]
    public void LessonLinksRaiseTheirEvents()
    {
        EventClearingHouse house = new EventClearingHouse();
        string raised = null;
        house.ReferenceRequested += id => raised = "ref " + id;
        house.FigureRequested += (url, caption, width, height) => raised = "figure " + url + "|" + caption + "|" + width + "x" + height;
        house.QuizRequested += (url, caption, width, height) => raised = "quiz " + url + "|" + caption + "|" + width + "x" + height;

        Assert.True(house.AnalyzeAndDistributeNavigatingEvent("ref:neko"));
        Assert.Equal("ref neko", raised);
        // In a figure link the caption comes second, and "%20" decodes to a space.
        Assert.True(house.AnalyzeAndDistributeNavigatingEvent("figure:a.png~Big%20cat~300~200"));
        Assert.Equal("figure a.png|Big cat|300x200", raised);
        // In a quiz link the caption comes last, after the size, and "%3A%20" decodes to ": ".
        Assert.True(house.AnalyzeAndDistributeNavigatingEvent("quiz:q.html~400~300~Quiz%3A%20animals"));
        Assert.Equal("quiz q.html|Quiz: animals|400x300", raised);
    }

    [Fact]
    public void BarePrefixesAndOtherLinksAreNotHandled()
    {
        EventClearingHouse house = new EventClearingHouse();
        bool raised = false;
        house.ReferenceRequested += id => raised = true;
        house.FigureRequested += (url, caption, width, height) => raised = true;
        house.QuizRequested += (url, caption, width, height) => raised = true;

        Assert.False(house.AnalyzeAndDistributeNavigatingEvent("ref:"));
        Assert.False(house.AnalyzeAndDistributeNavigatingEvent("figure:"));
        Assert.False(house.AnalyzeAndDistributeNavigatingEvent("quiz:"));
        // The prefix appears inside this url but not at its start, so it is not handled.
        Assert.False(house.AnalyzeAndDistributeNavigatingEvent("http://example.com/ref:neko"));
        Assert.False(raised);
    }

    [Fact]
    public void PageSignalsRaiseTheirEvents()
    {
        EventClearingHouse house = new EventClearingHouse();
        string raised = "";
        // The handlers append in call order, so the final string also checks that each event is
        // raised at once, inside the call that distributes it.
        house.PageChanged += (chapter, page) => raised += "page " + chapter + "." + page + ";";
        house.NextPageRequested += (sender, e) => raised += "next;";
        house.PreviousPageRequested += (sender, e) => raised += "previous;";
        house.QuizRequested += (url, caption, width, height) => raised += "quiz " + caption + ";";

        house.DistributePageChangedEvent(2, 5);
        house.DistributeNextPageRequest();
        house.DistributePreviousPageRequest();
        // A review quiz raised directly reaches QuizRequested just as a quiz link does.
        house.DistributeQuizRequestedEvent("q.html", "Review 1", 640, 480);

        Assert.Equal("page 2.5;next;previous;quiz Review 1;", raised);
    }
}
