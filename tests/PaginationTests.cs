/*
 * Tests pager controls end to end over HTTP against a running server whose base address comes from
 * PAGINATION_URL. Each test starts with _open, which fetches a page and stores its URL and markup
 * in _url and _html. _post and _choose build a postback from that markup and then replace both
 * fields with the response, so every read helper looks at whatever page came last. The helpers
 * find controls with regular expressions over the raw markup, so they depend on the attribute
 * order the server writes, such as type before name before value.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Interval.CZ.Web.UI.WebControls.Tests
{
    /// <summary>
    /// Drives the pages that run.sh serves as a browser does: a GET, then a postback of the page's
    /// hidden fields and checked radios with the control that was clicked. "/" is the example,
    /// "/tests/" the page beside this file.
    /// </summary>
    public class PaginationTests
    {
        /// <summary>
        /// Static, so one client serves all tests; xUnit creates a new instance per test, so _url
        /// and _html start empty in each.
        /// </summary>
        static readonly HttpClient _client = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("PAGINATION_URL") ?? "http://127.0.0.1:8081/")
        };

        /// <summary>
        /// Address of the page fetched last; _post resolves the form's action against it, so a
        /// relative action stays on the same path.
        /// </summary>
        Uri _url;
        string _html;

        [Fact]
        public async Task FirstViewShowsTheFirstGroupWithPrevDisabled()
        {
            await _open("/");

            Assert.True(_disabled("pager", "Prev"));
            Assert.False(_disabled("pager", "Next"));
            // Square brackets mark the checked radio; the trailing … is an item that jumps to the
            // next group of three numbers.
            Assert.Equal("[1] 2 3 …", _list("pager"));
            // Without the charset a browser shows the "…" items as mojibake.
            Assert.Equal("utf-8", (await _client.GetAsync("/")).Content.Headers.ContentType.CharSet);
        }

        [Fact]
        public async Task NextAndPrevMoveOnePageUntilTheLast()
        {
            await _open("/");

            await _post(_button("pager", "Next"), "Next");
            Assert.Contains("Page 2 of 19", _html);
            Assert.Equal("1 [2] 3 …", _list("pager"));
            Assert.False(_disabled("pager", "Prev"));

            await _post(_button("pager", "Prev"), "Prev");
            Assert.Contains("Page 1 of 19", _html);
            Assert.True(_disabled("pager", "Prev"));

            // The next pager on /tests/ reaches its last page after one Next, so its data fits two
            // pages.
            await _open("/tests/");
            await _post(_button("next", "Next"), "Next");
            Assert.True(_disabled("next", "Next"));
            Assert.False(_disabled("next", "Prev"));
        }

        [Fact]
        public async Task ListSelectsANumberAndEllipsesJumpAGroup()
        {
            await _open("/");

            // The last radio is the trailing ellipsis, so choosing it jumps past 3 to page 4,
            // which opens the next group.
            await _choose("pager", _values("pager").Last());
            Assert.Contains("Page 4 of 19", _html);
            Assert.Equal("… [4] 5 6 …", _list("pager"));

            // Now the first radio is the leading ellipsis; it goes back a group and lands on that
            // group's last page, 3.
            await _choose("pager", _values("pager").First());
            Assert.Contains("Page 3 of 19", _html);
            Assert.Equal("1 2 [3] …", _list("pager"));

            // Radio values are zero-based page indexes, so "0" is page 1.
            await _choose("pager", "0");
            Assert.Contains("Page 1 of 19", _html);
        }

        [Fact]
        public async Task GoPostsTheChangedChoice()
        {
            await _open("/");

            // Go posts the list's changed value together with the button; "2" is index 2, so page
            // 3 is shown.
            await _post(_button("pager", "Go"), "Go", (_listName("pager"), "2"));
            Assert.Contains("Page 3 of 19", _html);
            Assert.Equal("1 2 [3] …", _list("pager"));
        }

        [Fact]
        public async Task ModeShowsOnlyButtonsOrOnlyTheList()
        {
            await _open("/tests/");

            Assert.Contains("value=\"Next\"", _part("nextPrev"));
            Assert.DoesNotContain("type=\"radio\"", _part("nextPrev"));
            Assert.DoesNotContain("value=\"Go\"", _part("nextPrev"));

            Assert.Equal("[1] 2 3", _list("numbers"));
            Assert.DoesNotContain("value=\"Next\"", _part("numeric"));
        }

        [Fact]
        public async Task VerticalListBreaksBetweenNumbersHorizontalDoesNot()
        {
            await _open("/tests/");

            // Counts only breaks that directly follow a label, that is, breaks between list items.
            Assert.Equal(2, Regex.Matches(_part("numeric"), "</label><br />").Count);
            Assert.DoesNotContain("<br", _part("texts"));
        }

        [Fact]
        public async Task TextsToolTipsAndCssClassesReachTheMarkup()
        {
            await _open("/tests/");
            string texts = _part("texts");

            Assert.Contains("value=\"Back\" disabled=\"disabled\" title=\"Previous page\"", texts);
            Assert.Contains("value=\"Forward\" title=\"Next page\"", texts);
            Assert.Contains("value=\"Jump\" title=\"Jump to the chosen page\"", texts);
            Assert.Equal(2, Regex.Matches(texts, "<span class=\"pager-buttons\">").Count);
            Assert.Contains("title=\"Pages\" class=\"pager-pages\"", texts);
        }

        [Fact]
        public async Task SettingsFromMarkupAndFirstLoadCodeHoldOnPostback()
        {
            await _open("/tests/");
            // The code pager shows two numbers per group and starts on page 2; Next must keep
            // these settings across the postback.
            Assert.Equal("1 [2] …", _list("code"));

            await _post(_button("code", "Next"), "Next");
            // Page 3 starts a new group of two, so ellipses appear on both sides.
            Assert.Equal("… [3] 4 …", _list("code"));

            // Fewer items leave the selected page past the last one; Prev moves from the last page.
            await _post("setItems", "Set items", ("items", "20"));
            Assert.Equal("1 [2]", _list("code"));
            await _post(_button("code", "Prev"), "Prev");
            Assert.Equal("[1] 2", _list("code"));
        }

        [Fact]
        public async Task ButtonsAndListRunThePageValidators()
        {
            await _open("/tests/");
            Assert.DoesNotContain("Enter a name", _html);

            // The message appears only after a postback from the pager's controls, not on the
            // first GET.
            await _post(_button("next", "Next"), "Next");
            Assert.Contains("Enter a name", _html);

            await _open("/tests/");
            await _choose("numbers", "1");
            Assert.Contains("Enter a name", _html);
        }

        [Fact]
        public async Task NoItemsDisablesBothButtonsAndShowsOneDisabledPage()
        {
            await _open("/tests/");

            Assert.True(_disabled("none", "Prev"));
            Assert.True(_disabled("none", "Next"));
            Assert.Equal("[1]", _list("none"));
            Assert.Contains("disabled=\"disabled\" value=\"0\" checked=\"checked\"", _part("empty"));

            // The items run out while a later group is shown.
            await _post(_button("code", "Next"), "Next");
            await _post("setItems", "Set items", ("items", "0"));
            Assert.Equal("[1]", _list("code"));
        }


        async Task _open(string path)
        {
            // Resets _url so later relative form actions resolve against this page.
            _url = new Uri(_client.BaseAddress, path);
            _html = await _client.GetStringAsync(_url);
        }

        /// <summary>
        /// Posts the form back as a browser does: its hidden fields, the radios that are checked and
        /// not disabled, then the given fields; the clicked button is one of them.
        /// </summary>
        async Task _post(string name, string value, params (string Name, string Value)[] fields)
        {
            // Later writes overwrite earlier ones, so explicit fields win over values scraped from
            // the markup.
            var form = new Dictionary<string, string>();
            // Hidden values such as view state are HTML-decoded because the markup escapes them;
            // the pattern needs the name, id, value order.
            foreach (Match m in Regex.Matches(_html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // A disabled radio writes disabled before value, for example disabled="disabled"
            // value="0" checked, so it fails this pattern and is not posted. An unchecked radio is
            // left out as well.
            foreach (Match m in Regex.Matches(_html, "<input [^>]*type=\"radio\" name=\"([^\"]+)\" value=\"([^\"]*)\" checked"))
                form[m.Groups[1].Value] = m.Groups[2].Value;
            // A null name, as from _choose, posts no button, so __EVENTTARGET alone names the
            // source.
            if (name != null)
                form[name] = value;
            foreach (var field in fields)
                form[field.Name] = field.Value;

            // If no action is found, the empty string resolves to the current URL.
            string action = Regex.Match(_html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value;
            _url = new Uri(_url, WebUtility.HtmlDecode(action));
            var response = await _client.PostAsync(_url, new FormUrlEncodedContent(form));
            _html = await response.Content.ReadAsStringAsync();
            // The response body is the failure message, so a server error page shows in the test
            // output.
            Assert.True(response.IsSuccessStatusCode, _html);
        }

        /// <summary>A click on a list item: the list as the event target, with its new value.</summary>
        Task _choose(string pager, string value)
        {
            string list = _listName(pager);
            // __EVENTTARGET names the control that raised the postback; the list's own field
            // carries the new choice.
            return _post(null, null, ("__EVENTTARGET", list), (list, value));
        }

        string _button(string pager, string text)
        {
            // Names are the pager id, a dollar sign and a child id. pager and text go into the
            // pattern unescaped. No match yields an empty string.
            return Regex.Match(_html, "<input type=\"submit\" name=\"(" + pager + "\\$\\w+)\" value=\"" + text + "\"").Groups[1].Value;
        }

        bool _disabled(string pager, string text)
        {
            string name = _button(pager, text);
            // A missing button fails here instead of reading as enabled.
            Assert.NotEqual("", name);
            // A disabled button writes disabled right after its value.
            return Regex.IsMatch(_html, "name=\"" + Regex.Escape(name) + "\" value=\"" + text + "\" disabled=");
        }

        string _listName(string pager)
        {
            // Name of the pager's first radio; it is empty when the pager shows no list.
            return Regex.Match(_html, "type=\"radio\" name=\"(" + pager + "\\$\\w+)\"").Groups[1].Value;
        }

        MatchCollection _items(string pager)
        {
            // Group 1 is the value, group 2 matches only for the checked radio, and group 3 is the
            // label text that directly follows the input.
            return Regex.Matches(_html, "type=\"radio\" name=\"" + pager + "\\$\\w+\"[^>]* value=\"([^\"]*)\"( checked)?[^>]*/><label[^>]*>([^<]*)</label>");
        }

        IEnumerable<string> _values(string pager)
        {
            return _items(pager).Select(m => m.Groups[1].Value);
        }

        /// <summary>The list's labels in order, the checked one in brackets, for example "1 [2] 3 …".</summary>
        string _list(string pager)
        {
            return string.Join(" ", _items(pager).Select(m => m.Groups[2].Success ? "[" + m.Groups[3].Value + "]" : m.Groups[3].Value));
        }

        /// <summary>The markup of one of the test page's divs, each holding one pager.</summary>
        string _part(string id)
        {
            // The lazy, single-line match spans newlines and stops at the first closing div, so a
            // nested div would end the part early.
            return Regex.Match(_html, "<div id=\"" + id + "\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;
        }
    }
}
