/*
 * Builds the main window: a lesson page in a browser filling the form, and a review list docked on
 * the left. Every navigation in the lesson browser first goes to EventClearingHouse. Reference
 * links show a message box of the entry found in reference.xml. Figure and quiz links, and
 * double-clicked review items, open ShowPageWindow with a page resolved under data/.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HumanJapaneseClient.engine;
using HumanJapaneseClient.ui;

namespace HumanJapaneseClient
{
    public class MainForm : Form
    {
        /// <summary>
        /// Every data file and every relative page url resolves from this folder beside the
        /// executable.
        /// </summary>
        private static string dataPath = Path.Combine(Application.StartupPath, "data");

        private ReferenceItemManager referenceItemManager;
        private EventClearingHouse eventClearingHouse;

        public MainForm()
        {
            ActivationHelper activationHelper = new ActivationHelper();
            // The title gains a suffix only when the machine is not activated.
            this.Text = Application.ProductName + (activationHelper.IsActivated ? "" : " (not activated)");
            this.Size = new Size(900, 600);

            this.referenceItemManager = new ReferenceItemManager(Path.Combine(dataPath, "reference.xml"));
            ReviewManager reviewManager = new ReviewManager(Path.Combine(dataPath, "review.xml"));
            this.eventClearingHouse = new EventClearingHouse();
            // Figures and quizzes share one handler because their events carry the same url,
            // caption, width and height arguments.
            this.eventClearingHouse.ReferenceRequested += this.ShowReference;
            this.eventClearingHouse.FigureRequested += this.ShowPageWindow;
            this.eventClearingHouse.QuizRequested += this.ShowPageWindow;

            FlashSafeWebBrowser browser = new FlashSafeWebBrowser();
            browser.Dock = DockStyle.Fill;
            browser.Navigating += delegate(object sender, WebBrowserNavigatingEventArgs e)
            {
                // True means the url was a ref, figure or quiz link that has been handled, so
                // cancelling keeps the lesson page in place; any other url navigates normally.
                if (this.eventClearingHouse.AnalyzeAndDistributeNavigatingEvent(e.Url.OriginalString))
                    e.Cancel = true;
            };
            // The browser is added before the list, so the list is docked to the left first and
            // the browser fills the space that remains.
            this.Controls.Add(browser);

            ListBox reviewList = new ListBox();
            reviewList.Dock = DockStyle.Left;
            reviewList.Width = 200;
            // The list shows each item's ToString, which the tests expect to equal its Name.
            reviewList.Items.AddRange(reviewManager.AllItems.ToArray());
            reviewList.DoubleClick += delegate
            {
                // SelectedItem is null when nothing is selected, so a double-click on an empty
                // list does nothing.
                ReviewItem item = reviewList.SelectedItem as ReviewItem;
                if (item != null)
                    this.eventClearingHouse.DistributeQuizRequestedEvent(item.Url, item.Name, item.Width, item.Height);
            };
            this.Controls.Add(reviewList);

            browser.Navigate(new Uri(Path.Combine(dataPath, "lesson.html")));
        }

        private void ShowReference(string id)
        {
            // An unknown id gives null here, which is reported to the user instead of throwing.
            ReferenceItem item = this.referenceItemManager.SearchExact(id);
            if (item == null)
            {
                MessageBox.Show(this, "No reference entry for \"" + id + "\".", this.Text);
                return;
            }
            string text = item.Title + "\n" + item.Meaning;
            // Dictionary entries add a part of speech, so neko gives its title, then "cat", then
            // "(noun)".
            DictionaryReferenceItem dictionaryItem = item as DictionaryReferenceItem;
            if (dictionaryItem != null)
                text += "\n(" + dictionaryItem.PartOfSpeech + ")";
            MessageBox.Show(this, text, item.Title);
        }

        // Opens a figure or a quiz: a window titled with the caption, its page filling a client
        // area of the given size. Relative urls resolve against data/.
        private void ShowPageWindow(string url, string caption, int width, int height)
        {
            // A new window is made for each request and shown without blocking, so several can be
            // open at once; each is owned by the main form.
            Form window = new Form();
            window.Text = caption;
            window.ClientSize = new Size(width, height);
            FlashSafeWebBrowser browser = new FlashSafeWebBrowser();
            browser.Dock = DockStyle.Fill;
            window.Controls.Add(browser);
            // The trailing separator makes the base a folder, so "q.html" resolves to data/q.html
            // instead of replacing the last segment, "data".
            browser.Navigate(new Uri(new Uri(dataPath + Path.DirectorySeparatorChar), url));
            window.Show(this);
        }
    }
}
