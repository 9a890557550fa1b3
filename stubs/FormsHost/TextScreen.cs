// Stand-in for the phone, its OS and its renderer: the text renderer. It walks the element tree
// of the page on top generically (no code for any one page), writes what a person would see,
// and finds the element that a tap, type or pick names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// Renders the surface on top as plain text and turns tap, type and pick commands into actions
    /// on its element tree. Render, Tap, Type and Pick all start by calling Build. Build takes a
    /// pending dialog first, then the top popup, then the top modal page, then the main page.
    /// Walking that tree appends lines to a shared text buffer and records three things: named
    /// targets with their actions, texts that have no action, and input and picker fields. A field
    /// can go by several names, such as its placeholder or title, its number, its automation id and
    /// the label written just before it. Tap, Type and Pick then look a name up in those lists
    /// through Find, which tries an exact match, then a case-insensitive one, then a substring, and
    /// takes the N-th hit when the query ends in "#N". The indent, bullet and itemTap fields carry
    /// context down the recursive walk: they are set before a list or collection item is walked and
    /// reset after it.
    /// </summary>
    internal sealed class TextScreen
    {
        private sealed class Target
        {
            public string Name;
            public Action Act;
            public bool Enabled;
        }

        private sealed class Field
        {
            public List<string> Names = new List<string>();
            public Element Element;
        }

        private readonly StringBuilder text = new StringBuilder();
        private readonly List<Target> targets = new List<Target>();
        private readonly List<Target> plainTexts = new List<Target>();
        private readonly List<Field> inputs = new List<Field>();
        private readonly List<Field> pickers = new List<Field>();
        private string indent = string.Empty;
        private bool bullet;
        private string lastLabel;
        private Action itemTap;

        public string Render()
        {
            Build();
            return text.Append('\n').ToString();
        }

        public void Tap(string query)
        {
            Build();
            Target target = Find(query, targets, t => t.Name);
            if (target == null)
            {
                Host.Print(Find(query, plainTexts, t => t.Name) != null ? "'" + query + "' is not tappable" : "no element '" + query + "'");
            }
            else if (!target.Enabled)
            {
                Host.Print("'" + target.Name + "' is disabled");
            }
            else
            {
                target.Act();
            }
        }

        public void Type(string rest)
        {
            Build();
            if (!Split(rest, inputs, out Field field, out string value))
            {
                return;
            }
            var input = (InputView)field.Element;
            if (!input.IsEnabled || input.IsReadOnly)
            {
                Host.Print("'" + field.Names[0] + "' does not take typing");
                return;
            }
            // The keyboard types into whatever has the focus once the field is tapped: the app may
            // move the focus elsewhere when the field gets it.
            Host.SetFocus(input, true);
            input = Host.Focused as InputView ?? input;
            if (!string.IsNullOrEmpty(input.Text))
            {
                // Any text the field already holds is cleared before typing, unlike a device
                // keyboard, which inserts at the cursor and keeps what was there.
                input.Text = string.Empty;
            }
            int max = input.MaxLength >= 0 ? Math.Min(input.MaxLength, value.Length) : value.Length;
            for (int i = 1; i <= max; i++)
            {
                input.Text = value.Substring(0, i);
            }
            // Completed, or the search button event for a search bar, is raised after every typed
            // value, as though the return or search key were pressed; a device raises these only
            // when the user presses that key.
            switch (input)
            {
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
            }
            Host.SetFocus(input, false);
        }

        public void Pick(string rest)
        {
            Build();
            if (!Split(rest, pickers, out Field field, out string value))
            {
                return;
            }
            switch (field.Element)
            {
                case Picker picker:
                    string item = Find(value, picker.Items, s => s);
                    if (item == null)
                    {
                        Host.Print("no item '" + value + "' in '" + field.Names[0] + "'");
                        return;
                    }
                    picker.SelectedIndex = picker.Items.IndexOf(item);
                    break;
                case DatePicker date:
                    if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day))
                    {
                        Host.Print("not a date: '" + value + "' (yyyy-MM-dd)");
                        return;
                    }
                    date.Date = day.Date;
                    break;
                case TimePicker time:
                    if (!TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan at))
                    {
                        Host.Print("not a time: '" + value + "' (HH:mm)");
                        return;
                    }
                    time.Time = at;
                    break;
            }
        }

        private void Build()
        {
            if (Host.LoaderShowing)
            {
                Line("(loading…)");
            }
            // While a dialog is pending, only the dialog is written and only its buttons become
            // targets. The page beneath gives no lines at all, whereas a device still shows it
            // behind the alert.
            if (Host.Dialogs.Count > 0)
            {
                RenderDialog(Host.Dialogs[Host.Dialogs.Count - 1]);
                return;
            }
            IReadOnlyList<Page> popups = Host.PopupStack();
            if (popups.Count > 0)
            {
                RenderPage(popups[popups.Count - 1], " (popup)");
                return;
            }
            if (Host.App == null)
            {
                Line("(no app)");
                return;
            }
            IReadOnlyList<Page> modals = Host.App.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                RenderPage(modals[modals.Count - 1], " (modal)");
            }
            else if (Host.App.MainPage != null)
            {
                RenderPage(Host.App.MainPage, string.Empty);
            }
            else
            {
                Line("(blank screen)");
            }
        }

        private void RenderDialog(PendingDialog dialog)
        {
            if (dialog.Alert != null)
            {
                AlertArguments alert = dialog.Alert;
                Line("== Alert: " + alert.Title + " ==");
                if (!string.IsNullOrEmpty(alert.Message))
                {
                    Line(alert.Message);
                }
                var buttons = new StringBuilder();
                if (alert.Accept != null)
                {
                    buttons.Append("[ " + alert.Accept + " ] ");
                    Add(alert.Accept, () => Answer(dialog, () => alert.SetResult(true)), true);
                }
                if (alert.Cancel != null)
                {
                    buttons.Append("[ " + alert.Cancel + " ]");
                    Add(alert.Cancel, () => Answer(dialog, () => alert.SetResult(false)), true);
                }
                Line(buttons.ToString().TrimEnd());
            }
            else if (dialog.Sheet != null)
            {
                ActionSheetArguments sheet = dialog.Sheet;
                Line("== Action sheet: " + sheet.Title + " ==");
                var answers = new List<string>();
                if (sheet.Destruction != null)
                {
                    answers.Add(sheet.Destruction);
                }
                answers.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
                if (sheet.Cancel != null)
                {
                    answers.Add(sheet.Cancel);
                }
                foreach (string answer in answers.Where(a => a != null))
                {
                    Line("[ " + answer + " ]");
                    Add(answer, () => Answer(dialog, () => sheet.SetResult(answer)), true);
                }
            }
            else
            {
                Line("== " + dialog.Prompt + " ==");
                Line("(write the answer as the next line, or back to cancel)");
            }
        }

        private static void Answer(PendingDialog dialog, Action answer)
        {
            Host.Dialogs.Remove(dialog);
            answer();
        }

        private void RenderPage(Page root, string note)
        {
            var chain = new List<Page>();
            for (Page page = root; page != null;)
            {
                chain.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            Page leaf = chain[chain.Count - 1];
            Line("== " + (string.IsNullOrEmpty(leaf.Title) ? leaf.GetType().Name : leaf.Title) + note + " ==");
            foreach (Page page in chain)
            {
                if (page is NavigationPage nav && nav.StackDepth > 1 && NavigationPage.GetHasBackButton(nav.CurrentPage))
                {
                    Line("‹ back");
                }
                if (page is TabbedPage tabbed)
                {
                    var tabs = new StringBuilder("tabs:");
                    foreach (Page child in tabbed.Children)
                    {
                        string name = !string.IsNullOrEmpty(child.Title) ? child.Title : (child as NavigationPage)?.CurrentPage?.Title ?? "tab";
                        tabs.Append(child == tabbed.CurrentPage ? " [" + name + "]" : " " + name);
                        Add(name, () => tabbed.CurrentPage = child, true);
                    }
                    Line(tabs.ToString());
                }
                if (page is FlyoutPage menu)
                {
                    Line("☰ (menu)");
                    Add("☰", () => menu.IsPresented = !menu.IsPresented, true);
                    Add("menu", () => menu.IsPresented = !menu.IsPresented, true);
                }
            }
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (toolbar.Count > 0)
            {
                var line = new StringBuilder("toolbar:");
                foreach (ToolbarItem item in toolbar)
                {
                    string name = !string.IsNullOrEmpty(item.Text) ? item.Text : ImageName(item.IconImageSource);
                    line.Append(" [" + name + "]");
                    Add(name, () => ((IMenuItemController)item).Activate(), item.IsEnabled);
                }
                Line(line.ToString());
            }
            foreach (Page page in chain)
            {
                if (page is FlyoutPage flyout && flyout.IsPresented)
                {
                    Line("-- menu --");
                    WalkPage(flyout.Flyout);
                    Line("----------");
                }
            }
            WalkPage(leaf);
        }

        private void WalkPage(Page page)
        {
            if (page is ContentPage content)
            {
                Walk(content.Content, null);
                return;
            }
            foreach (Element child in ((IElementController)page).LogicalChildren)
            {
                Walk(child, null);
            }
        }

        private void Walk(Element element, Action inherited)
        {
            if (element == null || element is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            string described = Host.Describe(element);
            if (described != null)
            {
                Line(described);
                return;
            }
            Action own = OwnTap(element);
            Action tap = own ?? inherited;
            string mark = tap != null && tap != itemTap ? "  (tap)" : string.Empty;
            bool enabled = !(element is VisualElement v) || v.IsEnabled;
            switch (element)
            {
                case Label label:
                    string labelText = LabelText(label);
                    if (string.IsNullOrWhiteSpace(labelText))
                    {
                        return;
                    }
                    Line(labelText + mark);
                    lastLabel = labelText;
                    Add(labelText, tap, enabled);
                    if (label.FormattedText != null)
                    {
                        foreach (Span span in label.FormattedText.Spans)
                        {
                            foreach (TapGestureRecognizer gesture in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                            {
                                Add(span.Text, () => gesture.SendTapped(label), enabled);
                            }
                        }
                    }
                    break;
                case Button button:
                    string buttonName = !string.IsNullOrEmpty(button.Text) ? button.Text : button.ImageSource != null ? ImageName(button.ImageSource) : element.AutomationId ?? "button";
                    Line("[ " + buttonName + " ]" + (button.IsEnabled ? string.Empty : " (disabled)"));
                    Add(buttonName, () => ((IButtonController)button).SendClicked(), button.IsEnabled);
                    break;
                case ImageButton imageButton:
                    string imageButtonName = ImageName(imageButton.Source);
                    Line("[ image: " + imageButtonName + " ]");
                    Add(imageButtonName, () => ((IButtonController)imageButton).SendClicked(), imageButton.IsEnabled);
                    break;
                // An image with no tap action writes no line here, where a device would draw it.
                case Image image:
                    if (tap != null)
                    {
                        string imageName = ImageName(image.Source);
                        Line("image: " + imageName + mark);
                        Add(imageName, tap, enabled);
                    }
                    break;
                case InputView input:
                    RenderInput(input);
                    break;
                case Switch toggle:
                    string switchName = NameOf(toggle, null, pickers.Count + inputs.Count + 1);
                    Line("switch [" + switchName + "]: " + (toggle.IsToggled ? "on" : "off"));
                    Add(switchName, () => toggle.IsToggled = !toggle.IsToggled, enabled);
                    break;
                case CheckBox check:
                    string checkName = NameOf(check, null, pickers.Count + inputs.Count + 1);
                    Line((check.IsChecked ? "[x] " : "[ ] ") + checkName);
                    Add(checkName, () => check.IsChecked = !check.IsChecked, enabled);
                    break;
                case RadioButton radio:
                    string radioName = radio.Content as string ?? NameOf(radio, null, 0);
                    Line((radio.IsChecked ? "(•) " : "( ) ") + radioName);
                    Add(radioName, () => radio.IsChecked = true, enabled);
                    break;
                case Picker picker:
                    var pickerField = NewField(picker, picker.Title, pickers);
                    Line("picker [" + pickerField.Names[0] + "]: " + (picker.SelectedItem != null ? picker.ItemDisplayBinding == null ? picker.SelectedItem.ToString() : picker.Items[picker.SelectedIndex] : "-")
                        + " — items: " + string.Join(" | ", picker.Items));
                    break;
                case DatePicker date:
                    var dateField = NewField(date, null, pickers);
                    Line("date [" + dateField.Names[0] + "]: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case TimePicker time:
                    var timeField = NewField(time, null, pickers);
                    Line("time [" + timeField.Names[0] + "]: " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
                    break;
                case ListView list:
                    RenderList(list, tap);
                    break;
                case ItemsView items:
                    RenderItems(items, tap);
                    break;
                case SwipeView swipe:
                    Walk(swipe.Content, tap);
                    foreach (ISwipeItem item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.Where(i => i != null).SelectMany(i => i).ToList())
                    {
                        // A swipe item is shown under the item it belongs to; tapping its text invokes it.
                        Line("swipe:");
                        if (item is SwipeItemView itemView)
                        {
                            Walk(itemView.Content, () => item.OnInvoked());
                        }
                        else if (item is SwipeItem swipeItem)
                        {
                            Line(swipeItem.Text + "  (tap)");
                            Add(swipeItem.Text, () => item.OnInvoked(), swipeItem.IsEnabled);
                        }
                    }
                    break;
                case WebView web:
                    // A web view is shown only as its URL or as its HTML with the tags removed and
                    // entities decoded; no page is loaded or run.
                    Line("web page: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? Strip(html.Html) : string.Empty));
                    break;
                case ActivityIndicator activity:
                    if (activity.IsRunning)
                    {
                        Line("(working…)");
                    }
                    break;
                default:
                    int before = targets.Count;
                    foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
                    {
                        Walk(child, tap);
                    }
                    if (own != null && targets.Count == before)
                    {
                        string areaName = element.AutomationId ?? element.StyleId ?? element.GetType().Name;
                        Line("(tap area: " + areaName + ")");
                        Add(areaName, own, enabled);
                    }
                    break;
            }
        }

        private void RenderInput(InputView input)
        {
            string placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
            Field field = NewField(input, placeholder, inputs);
            if (!string.IsNullOrEmpty(input.Text))
            {
                field.Names.Add(input.Text);
            }
            string kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
            string shown = input is Entry entry && entry.IsPassword ? new string('•', (input.Text ?? string.Empty).Length) : input.Text;
            Line(kind + " [" + field.Names[0] + "]: " + shown + (input.IsEnabled && !input.IsReadOnly ? string.Empty : " (read-only)"));
        }

        private void RenderList(ListView list, Action inherited)
        {
            Walk(list.HeaderElement, inherited);
            ITemplatedItemsList<Cell> cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                // Every cell of every group is written at once, with no scrolling, so rows a
                // device would show only after scrolling appear together.
                for (int g = 0; g < cells.Count; g++)
                {
                    ITemplatedItemsList<Cell> group = cells.GetGroup(g);
                    if (group.HeaderContent != null)
                    {
                        RenderCell(group.HeaderContent, null, list.IsEnabled);
                    }
                    for (int i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g;
                        int index = i;
                        Cell cell = group[i];
                        RenderItem(() => RenderCell(cell, () => list.NotifyRowTapped(groupIndex, index, cell), list.IsEnabled), cell.BindingContext);
                    }
                }
            }
            else
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    int index = i;
                    Cell cell = cells[i];
                    RenderItem(() => RenderCell(cell, () => list.NotifyRowTapped(index, cell), list.IsEnabled), cell.BindingContext);
                }
            }
            Walk(list.FooterElement, inherited);
        }

        private void RenderCell(Cell cell, Action rowTap, bool enabled)
        {
            enabled &= cell.IsEnabled;
            switch (cell)
            {
                case TextCell textCell:
                    foreach (string line in new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s)))
                    {
                        Line(line);
                        Add(line, rowTap, enabled);
                    }
                    break;
                case SwitchCell switchCell:
                    Line("switch [" + switchCell.Text + "]: " + (switchCell.On ? "on" : "off"));
                    Add(switchCell.Text, () => switchCell.On = !switchCell.On, enabled);
                    break;
                case EntryCell entryCell:
                    // An entry cell is written but registers no field, so type cannot reach it,
                    // unlike a device, where the cell's text can be edited.
                    Line("entry [" + (entryCell.Label ?? entryCell.Placeholder) + "]: " + entryCell.Text);
                    break;
                case ViewCell viewCell:
                    Host.HookFocus(viewCell.View);
                    itemTap = rowTap;
                    Walk(viewCell.View, rowTap);
                    itemTap = null;
                    break;
            }
        }

        private void RenderItems(ItemsView items, Action inherited)
        {
            var structured = items as StructuredItemsView;
            RenderLoose(structured?.Header, structured?.HeaderTemplate, items, inherited);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                RenderLoose(items.EmptyView, items.EmptyViewTemplate, items, inherited);
            }
            var grouped = items as GroupableItemsView;
            // All items of the source are rendered in one pass, with no scrolling or
            // virtualization, so items a device would reveal only on scrolling are listed and
            // tappable at once.
            foreach (object entry in source)
            {
                if (grouped != null && grouped.IsGrouped && entry is IEnumerable group)
                {
                    RenderLoose(entry, grouped.GroupHeaderTemplate, items, inherited);
                    foreach (object item in group)
                    {
                        RenderTemplated(items, item, inherited);
                    }
                }
                else
                {
                    RenderTemplated(items, entry, inherited);
                }
            }
            RenderLoose(structured?.Footer, structured?.FooterTemplate, items, inherited);
        }

        /// <summary>A header, footer or empty view: a view, a string, or data shown by a template.</summary>
        private void RenderLoose(object value, DataTemplate template, ItemsView owner, Action inherited)
        {
            if (value == null)
            {
                return;
            }
            if (template == null && value is View view)
            {
                Walk(view, inherited);
            }
            else if (template == null)
            {
                Line(value.ToString());
            }
            else
            {
                Walk(Create(template, value, owner), inherited);
            }
        }

        private void RenderTemplated(ItemsView items, object item, Action inherited)
        {
            var selectable = items as SelectableItemsView;
            Action select = selectable != null && selectable.SelectionMode != SelectionMode.None ? () => Select(selectable, item) : inherited;
            View view = items.ItemTemplate == null ? null : Create(items.ItemTemplate, item, items);
            RenderItem(() =>
            {
                if (view == null)
                {
                    Line(item?.ToString() ?? string.Empty);
                    Add(item?.ToString(), select, items.IsEnabled);
                    return;
                }
                itemTap = select;
                Walk(view, select);
                itemTap = null;
            }, item);
        }

        private static View Create(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, container);
            }
            object content = template?.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = item;
                view.Parent = container as Element;
                Host.HookFocus(view);
            }
            return view;
        }

        private static void Select(SelectableItemsView view, object item)
        {
            if (view.SelectionMode == SelectionMode.Multiple)
            {
                if (!view.SelectedItems.Remove(item))
                {
                    view.SelectedItems.Add(item);
                }
            }
            else
            {
                view.SelectedItem = item;
            }
        }

        /// <summary>One list or collection item: its lines start with a bullet and are indented.</summary>
        private void RenderItem(Action render, object item)
        {
            string saved = indent;
            int start = text.Length;
            bullet = true;
            indent = saved + "  ";
            render();
            indent = saved;
            if (bullet)
            {
                bullet = false;
                if (text.Length == start)
                {
                    Line("• " + item);
                }
            }
        }

        private static Action OwnTap(Element element)
        {
            if (!(element is View view))
            {
                return null;
            }
            var gestures = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (gestures.Count == 0)
            {
                return null;
            }
            return () =>
            {
                foreach (TapGestureRecognizer gesture in gestures)
                {
                    gesture.SendTapped(view);
                }
            };
        }

        private Field NewField(Element element, string name, List<Field> list)
        {
            var field = new Field { Element = element };
            field.Names.Add(NameOf(element, name, inputs.Count + pickers.Count + 1));
            field.Names.Add("#" + (inputs.Count + pickers.Count + 1));
            if (!string.IsNullOrEmpty(element.AutomationId))
            {
                field.Names.Add(element.AutomationId);
            }
            if (lastLabel != null)
            {
                field.Names.Add(lastLabel);
            }
            list.Add(field);
            return field;
        }

        private string NameOf(Element element, string name, int number)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            if (!string.IsNullOrEmpty(element.AutomationId))
            {
                return element.AutomationId;
            }
            return lastLabel ?? "#" + number;
        }

        private static string LabelText(Label label)
        {
            string value = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return label.TextType == TextType.Html ? Strip(value) : value;
        }

        private static string Strip(string html) => html == null ? null : System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")).Trim();

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.Segments.LastOrDefault() ?? "image";
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return "image";
            }
        }

        private void Line(string value)
        {
            string prefix = indent;
            if (bullet)
            {
                prefix = indent.Substring(2) + "• ";
                bullet = false;
            }
            foreach (string part in value.Replace("\r", string.Empty).Split('\n'))
            {
                text.Append(prefix).Append(part).Append('\n');
                prefix = indent;
            }
        }

        private void Add(string name, Action act, bool enabled)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            (act == null ? plainTexts : targets).Add(new Target { Name = name.Trim(), Act = act, Enabled = enabled });
        }

        /// <summary>Splits "NAME VALUE" where NAME is a field's name (quoted, or the longest match).</summary>
        private static bool Split(string rest, List<Field> fields, out Field field, out string value)
        {
            field = null;
            value = string.Empty;
            string name;
            if (rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0)
            {
                int close = rest.IndexOf('"', 1);
                name = rest.Substring(1, close - 1);
                value = rest.Substring(close + 1).Trim();
            }
            else
            {
                string[] words = rest.Split(' ');
                name = words[0];
                value = string.Join(" ", words.Skip(1));
                bool found = false;
                foreach (bool whole in new[] { true, false })
                {
                    for (int k = words.Length; k >= 1 && !found; k--)
                    {
                        string prefix = string.Join(" ", words.Take(k));
                        if (fields.Any(f => f.Names.Any(n => whole ? string.Equals(n, prefix, StringComparison.OrdinalIgnoreCase) : n.IndexOf(prefix, StringComparison.OrdinalIgnoreCase) >= 0)))
                        {
                            name = prefix;
                            value = string.Join(" ", words.Skip(k));
                            found = true;
                        }
                    }
                }
            }
            var all = fields.SelectMany(f => f.Names.Select(n => (Name: n, Field: f))).ToList();
            field = Find(name, all, p => p.Name).Field;
            if (field == null)
            {
                Host.Print("no element '" + name + "'");
                return false;
            }
            return true;
        }

        /// <summary>Exact text first, then case-insensitive; "TEXT #N" takes the N-th match.</summary>
        private static T Find<T>(string query, IEnumerable<T> candidates, Func<T, string> name)
        {
            int nth = 1;
            Match numbered = Regex.Match(query, @"^(.*\S)\s+#(\d+)$");
            if (numbered.Success)
            {
                query = numbered.Groups[1].Value;
                nth = int.Parse(numbered.Groups[2].Value, CultureInfo.InvariantCulture);
            }
            var list = candidates.ToList();
            foreach (Func<string, bool> test in new Func<string, bool>[]
            {
                n => n == query,
                n => string.Equals(n, query, StringComparison.OrdinalIgnoreCase),
                n => n.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0,
            })
            {
                var found = list.Where(c => name(c) != null && test(name(c))).ToList();
                if (found.Count >= nth)
                {
                    return found[nth - 1];
                }
            }
            return default;
        }
    }
}
