/*
 * Renders a pager for a list whose items are not held by the control. The host sets
 * VirtualItemCount, PageSize and PageButtonCount, and the control derives the page count. It keeps
 * the zero-based SelectedPageIndex across postbacks in ViewState, mirrored in private fields. On
 * postback, Page_Load copies ViewState back into the fields before the Prev, Next and numeric-list
 * handlers run; each handler moves the index and raises SelectedPageIndexChanged. OnPreRender then
 * clamps the index, enables or disables Prev and Next, and rebuilds the numeric list for the
 * current group of pages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Interval.CZ.Web.UI.WebControls
{
    /// <summary>
    /// Acts as a naming container, so child control IDs are prefixed with this control's ID and
    /// several pagers on one page stay apart.
    /// </summary>
    public class Pagination : Control, INamingContainer
    {
        protected Button btnGo = new Button();
        protected Button btnPrev = new Button();
        protected Button btnNext = new Button();
        protected RadioButtonList rblNumeric = new RadioButtonList();
        protected Label lblNextPrev = new Label();
        protected Label lblGo = new Label();

        /// <summary>
        /// These fields mirror the ViewState entries of the same names. The page-count math and the
        /// handlers read these fields, not the properties, so they rely on Page_Load or the setters
        /// having filled them.
        /// </summary>
        int _virtualItemCount;
        int _pageSize = 10;
        int _pageButtonCount = 10;
        int _pageCount;
        int _selectedPageIndex;
        PaginationNumericRepeatDirection _numericRepeatDirection;
        PaginationMode _mode;


        /// <summary>
        /// Prev and Next start disabled, and the numeric list and both wrapping labels start
        /// hidden; OnPreRender sets their final state on each request.
        /// </summary>
        public Pagination()
        {
            lblNextPrev.Visible = false;

            btnPrev.Text = "Prev";
            btnPrev.CausesValidation = true;
            btnPrev.Enabled = false;
            btnNext.Text = "Next";
            btnNext.CausesValidation = true;
            btnNext.Enabled = false;

            rblNumeric.Visible = false;
            // AutoPostBack makes picking a number post the form through client script, which is
            // why a Go button is rendered inside noscript as well.
            rblNumeric.AutoPostBack = true;
            rblNumeric.RepeatDirection = RepeatDirection.Horizontal;
            rblNumeric.RepeatLayout = RepeatLayout.Flow;
            rblNumeric.CausesValidation = true;

            lblGo.Visible = false;
            btnGo.Text = "Go";
            btnGo.CausesValidation = true;
        }


        /// <summary>
        /// One static key, shared by all instances, identifies this event in each control's own
        /// Events list, so handlers are stored per control without a delegate field.
        /// </summary>
        static object EventChangeKey = new object();
        public event EventHandler SelectedPageIndexChanged
        {
            add
            {
                Events.AddHandler(EventChangeKey, value);
            }
            remove
            {
                Events.RemoveHandler(EventChangeKey, value);
            }
        }

        /// <summary>
        /// Recomputes the page count before notifying listeners, so a handler reading PageCount
        /// sees a value matching the current fields. Subscribers are fetched from the Events list,
        /// and nothing is raised when none are attached.
        /// </summary>
        protected virtual void OnSelectedPageIndexChange(EventArgs e)
        {
            _calculatePageCount();

            EventHandler handler = (EventHandler)Events[EventChangeKey];
            if (handler != null)
                handler(this, e);
        }


        #region Properties

        public string GoToPageText
        {
            get
            {
                return btnGo.Text;
            }
            set
            {
                btnGo.Text = value;
            }
        }

        public string GoToPageToolTip
        {
            get
            {
                return btnGo.ToolTip;
            }
            set
            {
                btnGo.ToolTip = value;
            }
        }

        public string NumericPagesToolTip
        {
            get
            {
                return rblNumeric.ToolTip;
            }
            set
            {
                rblNumeric.ToolTip = value;
            }
        }

        public string NextPageText
        {
            get
            {
                return btnNext.Text;
            }
            set
            {
                btnNext.Text = value;
            }
        }

        public string NextPageToolTip
        {
            get
            {
                return btnNext.ToolTip;
            }
            set
            {
                btnNext.ToolTip = value;
            }
        }

        public string PrevPageText
        {
            get
            {
                return btnPrev.Text;
            }
            set
            {
                btnPrev.Text = value;
            }
        }

        public string PrevPageToolTip
        {
            get
            {
                return btnPrev.ToolTip;
            }
            set
            {
                btnPrev.ToolTip = value;
            }
        }

        /// <summary>
        /// Setting the class styles both wrapping labels at once; reading it returns only the
        /// Prev/Next wrapper's class.
        /// </summary>
        public string ButtonCssClass
        {
            get
            {
                return lblNextPrev.CssClass;
            }
            set
            {
                lblNextPrev.CssClass = lblGo.CssClass = value;
            }
        }

        public string RadioButtonCssClass
        {
            get
            {
                return rblNumeric.CssClass;
            }
            set
            {
                rblNumeric.CssClass = value;
            }
        }

        /// <summary>
        /// The getter prefers ViewState and falls back to the field. The setter writes both, so the
        /// calculation code, which reads fields, sees the new value in the same request.
        /// </summary>
        public int VirtualItemCount
        {
            get
            {
                object o = ViewState["VirtualItemCount"];
                if (o != null)
                    return (int)o;
                else
                    return _virtualItemCount;
            }
            set
            {
                ViewState["VirtualItemCount"] = value;
                _virtualItemCount = value;
            }
        }

        /// <summary>
        /// Zero-based: page 1 is index 0. The handlers change the index by writing the field and
        /// ViewState directly rather than through this setter.
        /// </summary>
        public int SelectedPageIndex
        {
            get
            {
                object o = ViewState["SelectedPageIndex"];
                if (o != null)
                    return (int)o;
                else
                    return _selectedPageIndex;
            }
            set
            {
                ViewState["SelectedPageIndex"] = value;
                _selectedPageIndex = value;
            }
        }

        /// <summary>
        /// 전체 페이지 갯수 {전체아이템갯수/Page(1)사이즈}
        /// </summary>
        public int PageCount
        {
            // Recomputed from the fields on every read rather than cached.
            get
            {
                _calculatePageCount();
                return _pageCount;
            }
        }

        /// <summary>
        /// 한 페이지에 보여질 리스트 갯수
        /// </summary>
        public int PageSize
        {
            get
            {
                object o = ViewState["PageSize"];
                if (o != null)
                    return (int)o;
                else
                    return _pageSize;
            }
            set
            {
                ViewState["PageSize"] = value;
                _pageSize = value;
            }
        }

        /// <summary>
        /// 페이지 보여짐을 그룹으로 보여줄 갯수;
        /// 예를 들어, [1][2][3], [4][5][6]에서 3이 그룹이 됩니다.
        /// </summary>
        public int PageButtonCount
        {
            get
            {
                object o = ViewState["PageButtonCount"];
                if (o != null)
                    return (int)o;
                else
                    return _pageButtonCount;
            }
            set
            {
                ViewState["PageButtonCount"] = value;
                _pageButtonCount = value;
            }
        }

        /// <summary>
        /// PaginationMode가 Numeric일 때 수평으로 나열할 것인지, 수직으로
        /// 나열할 것인지 설정
        /// </summary>
        public PaginationNumericRepeatDirection NumericRepeatDirection
        {
            get
            {
                return _numericRepeatDirection;
            }
            set
            {
                _numericRepeatDirection = value;
                // Only Vertical maps to a vertical list; every other value lays the numbers out
                // horizontally. The value is kept in a field, not in ViewState.
                rblNumeric.RepeatDirection = value == PaginationNumericRepeatDirection.Vertical
                    ? RepeatDirection.Vertical : RepeatDirection.Horizontal;
            }
        }

        /// <summary>
        /// 숫자로만 번호 매김, 버튼 사용, 이 두가지 중에서 하나를 선택하거나
        /// 둘다 사용하도록 설정할 수 있습니다. 기본값은 버튼과 숫자 모두.
        /// </summary>
        public PaginationMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // Read only in OnPreRender, so a change takes effect at the next render.
                _mode = value;
            }
        }

        /// <summary>
        /// The getter reports Prev's flag as representative; the setter changes all four posting
        /// controls together.
        /// </summary>
        public bool CausesValidation
        {
            get
            {
                return btnPrev.CausesValidation;
            }
            set
            {
                btnPrev.CausesValidation =
                    btnNext.CausesValidation =
                    btnGo.CausesValidation =
                    rblNumeric.CausesValidation =
                    value;
            }
        }

        #endregion


        /// <summary>
        /// Ceiling division: 25 items with a page size of 10 give 25 / 10 = 2, and the remainder 5
        /// adds one page, so 3. A zero or negative item count or page size yields 0 pages.
        /// </summary>
        void _calculatePageCount()
        {
            if (_virtualItemCount > 0 && _pageSize > 0)
            {
                _pageCount = _virtualItemCount / _pageSize;
                if (_virtualItemCount % _pageSize > 0)
                    _pageCount++;
            }
            else
                _pageCount = 0;
        }


        /// <summary>
        /// Fields start from their defaults on every request because the control instance is new.
        /// On postback this copies ViewState back before the click and selection handlers, which
        /// run after Load, read the fields.
        /// </summary>
        void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
            {
                if (ViewState["SelectedPageIndex"] != null)
                    _selectedPageIndex = (int)ViewState["SelectedPageIndex"];

                if (ViewState["VirtualItemCount"] != null)
                    _virtualItemCount = (int)ViewState["VirtualItemCount"];

                if (ViewState["PageSize"] != null)
                    _pageSize = (int)ViewState["PageSize"];

                if (ViewState["PageButtonCount"] != null)
                    _pageButtonCount = (int)ViewState["PageButtonCount"];
            }
        }

        void btnPrev_Click(object sender, EventArgs e)
        {
            // Stops at the first page; no event is raised when the index is already 0.
            if (_selectedPageIndex > 0)
            {
                _selectedPageIndex--;
                ViewState["SelectedPageIndex"] = _selectedPageIndex;

                OnSelectedPageIndexChange(new EventArgs());
            }
        }

        void btnNext_Click(object sender, EventArgs e)
        {
            // The page count is recalculated from the fields first because Next is bounded by it:
            // with 3 pages, index 2 cannot advance.
            _calculatePageCount();

            if (_selectedPageIndex + 1 < _pageCount)
            {
                _selectedPageIndex++;
                ViewState["SelectedPageIndex"] = _selectedPageIndex;

                OnSelectedPageIndexChange(new EventArgs());
            }
        }

        void rblNumeric_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs page validation explicitly before the new index is taken over.
            Page.Validate();

            // The item value is the zero-based page index. The ellipsis items carry the index of
            // the page just outside the shown group, so choosing one jumps to the neighbouring
            // group.
            _selectedPageIndex = int.Parse(rblNumeric.SelectedValue);
            ViewState["SelectedPageIndex"] = _selectedPageIndex;

            OnSelectedPageIndexChange(new EventArgs());
        }


        protected override void OnPreRender(EventArgs e)
        {
            if (_virtualItemCount > 0)
            {
                _calculatePageCount();

                // Prev is usable only from the second page on.
                if (_selectedPageIndex < 1)
                    btnPrev.Enabled = false;
                else
                    btnPrev.Enabled = true;

                if (_selectedPageIndex + 1 < _pageCount)
                    btnNext.Enabled = true;
                else
                {
                    // Clamps an index that is past the last page, for example after
                    // VirtualItemCount shrank, so the numeric list below can select an item that
                    // exists and the next postback starts from it.
                    SelectedPageIndex = _pageCount - 1;
                    btnNext.Enabled = false;
                }
            }
            else
            {
                // With no items the only page left is the first.
                SelectedPageIndex = 0;
                btnPrev.Enabled = false;
                btnNext.Enabled = false;
            }

            // The Prev/Next wrapper is shown in every mode except Numeric. The numeric controls
            // are first reset to hidden and disabled, then turned back on below when the mode is
            // not NextPrev.
            lblNextPrev.Visible = true;

            if (_mode == PaginationMode.Numeric)
                lblNextPrev.Visible = false;

            rblNumeric.Visible = false;
            rblNumeric.Enabled = false;
            btnGo.Enabled = false;
            lblGo.Visible = false;

            if (_mode != PaginationMode.NextPrev)
            {
                rblNumeric.Visible = true;
                rblNumeric.Items.Clear();

                // Integer division rounds the index down to the first index of its group: with
                // PageButtonCount 10 and index 13, the group starts at 13 / 10 * 10 = 10.
                int page_index_group = _selectedPageIndex / _pageButtonCount * _pageButtonCount;
                int loop = page_index_group;

                // A leading ellipsis appears for any group after the first and points to the last
                // page of the previous group, here index 9.
                if (loop >= _pageButtonCount)
                    rblNumeric.Items.Add(new ListItem("…", (loop - 1).ToString()));

                // Adds up to PageButtonCount numbered items, labelled one-based and valued
                // zero-based, stopping at the last page; with 25 pages and group start 10, this
                // gives labels 11 to 20 with values 10 to 19.
                while (loop < page_index_group + _pageButtonCount && loop < _pageCount)
                {
                    rblNumeric.Items.Add(new ListItem((loop + 1).ToString(), loop.ToString()));
                    loop++;
                }

                // If pages remain past the group, a trailing ellipsis points to the next group's
                // first index, here 20.
                if (loop < _pageCount)
                    rblNumeric.Items.Add(new ListItem("…", loop.ToString()));

                if (rblNumeric.Items.Count > 0)
                {
                    // Index 0 always lies in the first group, which has no leading ellipsis, so
                    // selecting item 0 selects page 1.
                    if (_selectedPageIndex > 0)
                        rblNumeric.SelectedValue = _selectedPageIndex.ToString();
                    else
                        rblNumeric.SelectedIndex = 0;

                    // With a single item there is nothing to move to, so the list and Go stay
                    // disabled.
                    if (rblNumeric.Items.Count > 1)
                    {
                        btnGo.Enabled = true;
                        rblNumeric.Enabled = true;
                    }
                }
                else
                {
                    // With no pages, a lone disabled "1" is shown so the list is never empty.
                    rblNumeric.Items.Add(new ListItem("1", "0"));
                    rblNumeric.SelectedIndex = 0;
                }

                lblGo.Visible = true;
            }

            base.OnPreRender(e);
        }

        protected override void CreateChildControls()
        {
            // Prev and Next sit inside lblNextPrev, so the label's Visible flag shows or hides
            // both at once.
            Controls.Add(lblNextPrev);
            lblNextPrev.Controls.Add(btnPrev);
            lblNextPrev.Controls.Add(new LiteralControl("&nbsp;"));
            lblNextPrev.Controls.Add(btnNext);

            Controls.Add(rblNumeric);
            // The Go button is wrapped in noscript tags, so browsers without script, where the
            // list cannot post back on its own, get a button to submit the chosen page.
            Controls.Add(new LiteralControl("\n<noscript>"));
            Controls.Add(lblGo);
            lblGo.Controls.Add(btnGo);
            Controls.Add(new LiteralControl("</noscript>"));

            // Only the list, Prev and Next get handlers. A Go submit is picked up through the
            // list's change event, which the list raises on any postback whose posted selection
            // differs.
            rblNumeric.SelectedIndexChanged +=
                new EventHandler(rblNumeric_SelectedIndexChanged);

            btnPrev.Click += new EventHandler(btnPrev_Click);
            btnNext.Click += new EventHandler(btnNext_Click);
        }

        protected override void OnInit(EventArgs e)
        {
            // Load is wired here so the ViewState restore in Page_Load runs on each request before
            // the child controls' events fire.
            this.Load += new System.EventHandler(Page_Load);
            base.OnInit(e);
        }
    }

    /// <summary>
    /// AllControls, the default value, shows both the Prev/Next buttons and the numeric list.
    /// </summary>
    public enum PaginationMode
    {
        AllControls,
        NextPrev,
        Numeric
    }

    public enum PaginationNumericRepeatDirection
    {
        Horizontal,
        Vertical
    }
}
