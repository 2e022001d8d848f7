/*
 * Turns link URIs and UI requests into typed events that other parts of the client subscribe to.
 * AnalyzeAndDistributeNavigatingEvent picks an event by the URI's prefix, splits the rest into
 * arguments and raises that event. The Distribute methods raise their events directly with the
 * values given. Each raise first checks for a subscriber, so nothing happens when there is none.
 */
using System;
using System.Web;

namespace HumanJapaneseClient
{
    public class EventClearingHouse
    {
        /// <summary>
        /// Each URI is tested against these prefixes in order: reference first, then figure, then
        /// quiz.
        /// </summary>
        private const string referenceHref = "ref:";
        private const string figureHref = "figure:";
        private const string quizHref = "quiz:";

        public delegate void ReferenceRequestedEvent(string referenceUrl);
        public delegate void FigureRequestedEvent(string figureUrl, string caption, int width, int height);
        public delegate void PageChangedEvent(int currentChapter, int currentPage);
        public delegate void SoundRequestedEvent(string soundName);
        public delegate void QuizRequestedEvent(string url, string caption, int width, int height);

        public event PageChangedEvent PageChanged;
        public event ReferenceRequestedEvent ReferenceRequested;
        public event FigureRequestedEvent FigureRequested;
        public event EventHandler NextPageRequested;
        public event EventHandler PreviousPageRequested;
        public event QuizRequestedEvent QuizRequested;

        /// <summary>
        /// The matching href prefix (referenceHref, figureHref or quizHref) is removed and the rest is distributed
        /// Event is only raised if uri is longer than its prefix
        /// </summary>
        public bool AnalyzeAndDistributeNavigatingEvent(string uri)
        {
            if (uri.StartsWith(referenceHref))
            {
                // A bare prefix carries no payload. For example, "ref:" has length 4, which is
                // less than 5, so it returns false.
                if (uri.Length < referenceHref.Length + 1)
                    return false;
                // StartsWith already matched, so IndexOf returns 0 and this keeps everything after
                // the prefix. For example, "ref:a.html" gives "a.html".
                string s = uri.Substring(uri.IndexOf(referenceHref) + referenceHref.Length);
                if (ReferenceRequested != null)
                    ReferenceRequested(s);
            }
            else if (uri.StartsWith(figureHref))
            {
                if (uri.Length < figureHref.Length + 1)
                    return false;
                string s = uri.Substring(uri.IndexOf(figureHref) + figureHref.Length);
                // The figure payload is url~caption~width~height. For example,
                // "img.png~A%20cat~320~240" gives "img.png", "A cat", 320 and 240. Fewer parts
                // throw IndexOutOfRangeException, and a size that is not a number throws
                // FormatException.
                string[] parts = s.Split('~');

                string url = parts[0];
                string caption = HttpUtility.UrlDecode( parts[1] );
                int width = int.Parse(parts[2]);
                int height = int.Parse(parts[3]);

                if (FigureRequested != null)
                    FigureRequested(url, caption, width, height);
            }
            else if (uri.StartsWith(quizHref))
            {
                if (uri.Length < quizHref.Length + 1)
                    return false;
                string s = uri.Substring(uri.IndexOf(quizHref) + quizHref.Length);
                // Quiz parts come in a different order from figure parts:
                // url~width~height~caption.
                string[] parts = s.Split('~');
                
                string url = parts[0];
                int width = int.Parse(parts[1]);
                int height = int.Parse(parts[2]);
                string caption = HttpUtility.UrlDecode( parts[3] );

                if (QuizRequested != null)
                    QuizRequested(url, caption, width, height);
            }
            else
                return false;

            // True means a known prefix with a payload was parsed, even if no one was subscribed.
            return true;
        }

        public void DistributeQuizRequestedEvent(string url, string caption, int width, int height)
        {
            if (QuizRequested != null)
                QuizRequested(url, caption, width, height);
        }

        public void DistributePageChangedEvent(int chapter, int page)
        {
            if (PageChanged != null)
                PageChanged(chapter, page);
        }

        public void DistributeNextPageRequest()
        {
            // Both page events are raised with a null sender and null EventArgs.
            if (NextPageRequested != null)
                NextPageRequested(null, null);
        }


        public void DistributePreviousPageRequest()
        {
            if (PreviousPageRequested != null)
                PreviousPageRequested(null, null);
        }
    }
}
