// Stand-in for the renderer (the handlers that draw MAUI views on a phone): shows the page on top
// as lines of text and acts on it as a finger would. It walks the element tree generically (visual
// children, item templates realised with the item as BindingContext) and knows no page of the app.
using System.Collections;
using System.Reflection;

namespace MauiHost;

/// <summary>One shown element: its line, the names a command may call it by, and what it does.</summary>
sealed class Node
{
    public string Line;
    public string[] Names = Array.Empty<string>();
    public Action Tap;
    public Action<string> Type;
    public IPicker Picker;
}

sealed class TextRenderer
{
    /// <summary>
    /// A tap reaches a TapGestureRecognizer through its non-public SendTapped method, found here by
    /// reflection, rather than from a touch on the screen.
    /// </summary>
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);
    readonly HostPlatform platform;
    Page shown;
    View titleView;

    public TextRenderer(HostPlatform platform)
    {
        this.platform = platform;
    }

    /// <summary>The page the user sees: the top modal page, else the window's page, down through
    /// Shell, navigation, tabbed and flyout pages.</summary>
    public Page TopPage()
    {
        var modal = platform.Window.Navigation.ModalStack.LastOrDefault();
        return Innermost(modal ?? platform.Window.Page);
    }

    static Page Innermost(Page page)
    {
        switch (page)
        {
            case Shell shell:
                var section = shell.CurrentItem?.CurrentItem;
                if (section == null)
                {
                    return shell;
                }
                var modal = section.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    return Innermost(modal);
                }
                if (section.Stack.Count > 1)
                {
                    return Innermost(section.Stack[^1]);
                }
                var content = section.CurrentItem as IShellContentController;
                return content == null ? shell : Innermost(content.GetOrCreateContent());
            case NavigationPage navigation when navigation.CurrentPage != null:
                return Innermost(navigation.CurrentPage);
            case TabbedPage tabbed when tabbed.CurrentPage != null:
                return Innermost(tabbed.CurrentPage);
            case FlyoutPage flyout when flyout.Detail != null:
                // Only one of the two panes is returned: the flyout while it is presented, else
                // the detail.
                return Innermost(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
            default:
                return page;
        }
    }

    /// <summary>Tells the pages that one has come into view, as the platform does.</summary>
    public void Appear()
    {
        if (platform.Window?.Page == null)
        {
            return;
        }
        var page = TopPage();
        // A page with a handler is "platform enabled"; alerts it asked for wait until then.
        for (Element e = page; e != null; e = e.Parent)
        {
            if (e is Page p)
            {
                p.IsPlatformEnabled = true;
            }
        }
        if (page != shown)
        {
            shown?.SendDisappearing();
            shown = page;
            page.SendAppearing();
        }
    }

    public List<Node> Render()
    {
        var nodes = new List<Node>();
        // While the platform has a request pending, only the first such request is rendered, with
        // its buttons. The page behind it takes no commands until the request is answered.
        var request = platform.Pending.FirstOrDefault();
        if (request != null)
        {
            nodes.Add(new Node { Line = "[" + request.Kind + "] " + request.Title });
            if (!string.IsNullOrEmpty(request.Message))
            {
                nodes.Add(new Node { Line = "  " + request.Message });
            }
            foreach (var button in request.Buttons.Where(b => b != null))
            {
                nodes.Add(new Node { Line = "  button: [" + button + "]", Names = new[] { button }, Tap = () => request.Answer(button) });
            }
            return nodes;
        }
        var page = TopPage();
        nodes.Add(new Node { Line = "== " + (page.Title ?? page.GetType().Name) + " ==" });
        AddBars(nodes, page);
        titleView = Shell.GetTitleView(page) ?? NavigationPage.GetTitleView(page);
        if (titleView != null)
        {
            var bar = new Node { Line = "title bar:" };
            nodes.Add(bar);
            int count = nodes.Count;
            Walk(titleView, 1, nodes, false);
            if (nodes.Count == count)
            {
                // Drops the "title bar:" heading when nothing in the title view turned into a
                // line.
                nodes.Remove(bar);
            }
        }
        Walk(page, 0, nodes, false);
        return nodes;
    }

    void AddBars(List<Node> nodes, Page page)
    {
        if (platform.Window.Navigation.ModalStack.Count == 0 && platform.Window.Page is Shell shell)
        {
            if (shell.Items.Count > 1 && shell.FlyoutBehavior != FlyoutBehavior.Disabled)
            {
                AddChoices(nodes, "flyout", shell.Items.Cast<BaseShellItem>().ToList(), shell.CurrentItem, i => shell.CurrentItem = (ShellItem)i);
            }
            var sections = shell.CurrentItem?.Items;
            if (sections != null && sections.Count > 1)
            {
                AddChoices(nodes, "tabs", sections.Cast<BaseShellItem>().ToList(), shell.CurrentItem.CurrentItem, s => shell.CurrentItem.CurrentItem = (ShellSection)s);
            }
            var top = sections?.Count > 0 ? shell.CurrentItem.CurrentItem : null;
            if (top != null && top.Items.Count > 1)
            {
                AddChoices(nodes, "top tabs", top.Items.Cast<BaseShellItem>().ToList(), top.CurrentItem, c => top.CurrentItem = (ShellContent)c);
            }
        }
        for (Element e = page.Parent; e != null; e = e.Parent)
        {
            if (e is TabbedPage tabbed)
            {
                var line = new Node { Line = "tabs: " + string.Join("  ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? "[" + c.Title + "]" : c.Title)) };
                nodes.Add(line);
                foreach (var child in tabbed.Children)
                {
                    nodes.Add(new Node { Names = new[] { child.Title }, Tap = () => tabbed.CurrentPage = child });
                }
            }
        }
        var toolbar = page.ToolbarItems.ToList();
        if (toolbar.Count > 0)
        {
            nodes.Add(new Node { Line = "toolbar: " + string.Join("  ", toolbar.Select(t => "[" + (t.Text ?? ImageName(t.IconImageSource)) + "]")) });
            foreach (var item in toolbar)
            {
                nodes.Add(new Node { Names = new[] { item.Text, ImageName(item.IconImageSource) }, Tap = Enabled(item.IsEnabled, () => ((IMenuItemController)item).Activate()) });
            }
        }
    }

    static void AddChoices(List<Node> nodes, string label, IList<BaseShellItem> items, BaseShellItem current, Action<BaseShellItem> select)
    {
        var visible = items.Where(i => i.IsVisible).ToList();
        nodes.Add(new Node { Line = label + ": " + string.Join("  ", visible.Select(i => (i == current ? "[" + i.Title + "]" : i.Title) + (IsEnabled(i) ? "" : " (disabled)"))) });
        foreach (var item in visible)
        {
            nodes.Add(new Node { Names = new[] { item.Title, item.Route }, Tap = Enabled(IsEnabled(item), () => select(item)) });
        }
    }

    /// <summary>A Shell item is usable when it and what it shows (a section, a content) are enabled.</summary>
    static bool IsEnabled(BaseShellItem item) => item.IsEnabled && item switch
    {
        ShellItem shellItem => shellItem.CurrentItem == null || IsEnabled(shellItem.CurrentItem),
        ShellSection section => section.CurrentItem == null || IsEnabled(section.CurrentItem),
        _ => true,
    };

    /// <summary>
    /// A disabled control throws when used, so the command fails with a message. On a phone, a
    /// touch on a disabled control is simply ignored.
    /// </summary>
    static Action Enabled(bool enabled, Action action) => enabled ? action : () => throw new InvalidOperationException("it is disabled");

    void Walk(Element element, int depth, List<Node> nodes, bool inItem)
    {
        if (element is VisualElement visual && !visual.IsVisible)
        {
            return;
        }
        string pad = new string(' ', depth * 2);
        var taps = element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() : new List<TapGestureRecognizer>();
        // Every tap recognizer on the view fires, in order, for one tap.
        Action tap = taps.Count == 0 ? null : () => taps.ForEach(t => SendTapped.Invoke(t, new object[] { element, null }));
        bool enabled = element is not VisualElement ve || ve.IsEnabled;
        string off = enabled ? "" : " (disabled)";
        switch (element)
        {
            case Label label:
                string text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                if (tap != null || !inItem)
                {
                    nodes.Add(new Node { Line = pad + (tap != null ? "tap: " : "label: ") + text, Names = new[] { text }, Tap = tap });
                }
                return;
            case Button button:
                nodes.Add(new Node { Line = pad + "button: [" + (button.Text ?? ImageName(button.ImageSource)) + "]" + off, Names = new[] { button.Text, ImageName(button.ImageSource), button.StyleId, button.AutomationId }, Tap = Enabled(enabled, () => Click(button)) });
                return;
            case ImageButton imageButton:
                nodes.Add(new Node { Line = pad + "button: [" + ImageName(imageButton.Source) + "]" + off, Names = new[] { ImageName(imageButton.Source), imageButton.StyleId, imageButton.AutomationId }, Tap = Enabled(enabled, () => Click(imageButton)) });
                return;
            case InputView input when input is Entry || input is Editor || input is SearchBar:
                string kind = input is Entry ? "entry" : input is Editor ? "editor" : "search";
                // A password entry is shown as one star per character, and only when it has text.
                string shownText = input is Entry { IsPassword: true } && !string.IsNullOrEmpty(input.Text) ? new string('*', input.Text.Length) : input.Text;
                nodes.Add(new Node
                {
                    Line = pad + kind + " [" + input.Placeholder + "]: " + shownText + (input.IsReadOnly ? " (read-only)" : "") + off,
                    Names = new[] { input.Placeholder, input.Text, input.StyleId, input.AutomationId },
                    Type = value => Enabled(enabled && !input.IsReadOnly, () => Type(input, value))(),
                });
                return;
            case Switch toggle:
                nodes.Add(new Node { Line = pad + "switch: " + (toggle.IsToggled ? "on" : "off") + off, Names = new[] { toggle.StyleId, toggle.AutomationId, Beside(toggle) }, Tap = Enabled(enabled, () => toggle.IsToggled = !toggle.IsToggled) });
                return;
            case CheckBox check:
                nodes.Add(new Node { Line = pad + "checkbox: " + (check.IsChecked ? "[x]" : "[ ]") + off, Names = new[] { check.StyleId, check.AutomationId, Beside(check) }, Tap = Enabled(enabled, () => check.IsChecked = !check.IsChecked) });
                return;
            case RadioButton radio:
                string radioText = radio.Content?.ToString();
                nodes.Add(new Node { Line = pad + "radio: " + (radio.IsChecked ? "(o) " : "( ) ") + radioText + off, Names = new[] { radioText, radio.StyleId }, Tap = Enabled(enabled, () => radio.IsChecked = true) });
                return;
            case Picker picker:
                var choices = Enumerable.Range(0, ((IPicker)picker).GetCount()).Select(i => ((IPicker)picker).GetItem(i)).ToList();
                nodes.Add(new Node
                {
                    Line = pad + "picker [" + picker.Title + "]: " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : "-") + "  of: " + string.Join(" | ", choices) + off,
                    Names = new[] { picker.Title, picker.StyleId, picker.AutomationId, picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex] : null },
                    Picker = picker,
                });
                return;
            case DatePicker date:
                // Unlike the other typed controls, this one does no enabled check. DateTime.Parse
                // throws on text it cannot read.
                nodes.Add(new Node { Line = pad + "date: " + date.Date?.ToString(date.Format) + off, Names = new[] { date.StyleId, date.AutomationId }, Type = v => date.Date = DateTime.Parse(v) });
                return;
            case TimePicker time:
                // As with the date, there is no enabled check, and TimeSpan.Parse throws on text
                // it cannot read.
                nodes.Add(new Node { Line = pad + "time: " + time.Time + off, Names = new[] { time.StyleId, time.AutomationId }, Type = v => time.Time = TimeSpan.Parse(v) });
                return;
            case Image image:
                if (tap != null)
                {
                    string name = ImageName(image.Source);
                    nodes.Add(new Node { Line = pad + "image: " + name + " (tap)", Names = new[] { name, Path.GetFileNameWithoutExtension(name ?? "") }, Tap = tap });
                }
                return;
            case Slider slider:
                nodes.Add(new Node { Line = pad + "slider: " + slider.Value + " (" + slider.Minimum + " to " + slider.Maximum + ")" + off, Names = new[] { slider.StyleId, slider.AutomationId, Beside(slider) }, Type = v => Enabled(enabled, () => slider.Value = double.Parse(v))() });
                return;
            case Stepper stepper:
                nodes.Add(new Node { Line = pad + "stepper: " + stepper.Value + off, Names = new[] { stepper.StyleId, stepper.AutomationId, Beside(stepper) }, Type = v => Enabled(enabled, () => stepper.Value = double.Parse(v))() });
                return;
            case SwipeView swipe:
                if (swipe.Content != null)
                {
                    Walk(swipe.Content, depth, nodes, inItem);
                }
                foreach (var item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.Where(i => i != null).SelectMany(i => i))
                {
                    WalkSwipeItem(item, depth, nodes);
                }
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning)
                {
                    nodes.Add(new Node { Line = pad + "(busy)" });
                }
                return;
            case ItemsView items:
                WalkItems(items, depth, nodes);
                return;
            case ListView list:
                WalkList(list, depth, nodes);
                return;
        }
        if (tap != null)
        {
            var texts = Texts(element, true).ToArray();
            nodes.Add(new Node { Line = pad + "tap: " + string.Join(" | ", texts), Names = texts.Append(string.Join(" | ", texts)).Append(element.StyleId).ToArray(), Tap = tap });
        }
        // The title view is skipped because Render has already listed it under "title bar:".
        // Children of a tappable element are indented under its line and count as inside an item.
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().Where(c => c != titleView))
        {
            Walk(child, tap != null ? depth + 1 : depth, nodes, inItem || tap != null);
        }
    }

    /// <summary>A swipe action, shown as if swiped open: a SwipeItem by its text, a SwipeItemView
    /// by the texts inside it, with the controls inside it below.</summary>
    void WalkSwipeItem(Microsoft.Maui.Controls.ISwipeItem item, int depth, List<Node> nodes)
    {
        string pad = new string(' ', depth * 2);
        if (item is SwipeItem swipeItem && swipeItem.IsVisible)
        {
            string name = swipeItem.Text ?? ImageName(swipeItem.IconImageSource);
            nodes.Add(new Node { Line = pad + "swipe: [" + name + "]", Names = new[] { name, swipeItem.StyleId }, Tap = Enabled(swipeItem.IsEnabled, ((Microsoft.Maui.ISwipeItem)swipeItem).OnInvoked) });
        }
        else if (item is SwipeItemView view && view.IsVisible)
        {
            // Its own command only; the buttons inside it are listed below it.
            var texts = view.Command == null ? new[] { view.StyleId } : Texts(view, true).Append(view.StyleId).ToArray();
            nodes.Add(new Node { Line = pad + "swipe:" + (view.Command == null ? "" : " [" + string.Join(" | ", texts.SkipLast(1)) + "]"), Names = texts, Tap = Enabled(view.IsEnabled, ((ISwipeItemView)view).OnInvoked) });
            if (view.Content != null)
            {
                Walk(view.Content, depth + 1, nodes, true);
            }
        }
    }

    void WalkItems(ItemsView items, int depth, List<Node> nodes)
    {
        string pad = new string(' ', depth * 2);
        WalkHeader(items is StructuredItemsView s ? s.Header : null, items is StructuredItemsView s2 ? s2.HeaderTemplate : null, items, depth, nodes);
        var groups = items is GroupableItemsView { IsGrouped: true } grouped ? grouped : null;
        int count = 0;
        // Every item in the source gets a realised view on each render, unlike a phone, which
        // realises only the rows on screen.
        foreach (var entry in (items.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList())
        {
            if (groups != null)
            {
                WalkHeader(entry, groups.GroupHeaderTemplate, items, depth, nodes, "group: ");
                foreach (var item in ((entry as IEnumerable) ?? Array.Empty<object>()).Cast<object>().ToList())
                {
                    WalkItem(items, item, Realize(items.ItemTemplate, item, items), depth, nodes, () => Select(items, item));
                    count++;
                }
            }
            else
            {
                WalkItem(items, entry, Realize(items.ItemTemplate, entry, items), depth, nodes, () => Select(items, entry));
                count++;
            }
        }
        if (count == 0 && items.EmptyView != null)
        {
            WalkHeader(items.EmptyView, items.EmptyViewTemplate, items, depth, nodes);
        }
        WalkHeader(items is StructuredItemsView f ? f.Footer : null, items is StructuredItemsView f2 ? f2.FooterTemplate : null, items, depth, nodes);
    }

    void WalkList(ListView list, int depth, List<Node> nodes)
    {
        WalkHeader(list.Header, list.HeaderTemplate, list, depth, nodes);
        var source = (list.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
        for (int g = 0; g < source.Count; g++)
        {
            if (list.IsGroupingEnabled)
            {
                WalkHeader(source[g], list.GroupHeaderTemplate, list, depth, nodes, "group: ");
                var rows = ((source[g] as IEnumerable) ?? Array.Empty<object>()).Cast<object>().ToList();
                for (int i = 0; i < rows.Count; i++)
                {
                    int group = g, index = i;
                    var cell = Realize(list.ItemTemplate, rows[i], list);
                    // The group and row indexes are copied into locals so that each tap action
                    // keeps its own row.
                    WalkItem(list, rows[i], cell, depth, nodes, () => list.NotifyRowTapped(group, index, cell as Cell));
                }
            }
            else
            {
                int index = g;
                var cell = Realize(list.ItemTemplate, source[g], list);
                WalkItem(list, source[g], cell, depth, nodes, () => list.NotifyRowTapped(index, cell as Cell));
            }
        }
        WalkHeader(list.Footer, list.FooterTemplate, list, depth, nodes);
    }

    void WalkHeader(object header, DataTemplate template, Element owner, int depth, List<Node> nodes, string prefix = "")
    {
        if (header == null)
        {
            return;
        }
        var content = template != null ? Realize(template, header, owner) : header;
        if (content is Element element)
        {
            if (prefix.Length > 0)
            {
                var texts = Texts(element).ToList();
                nodes.Add(new Node { Line = new string(' ', depth * 2) + prefix + string.Join(" | ", texts), Names = texts.ToArray() });
                // The header's own buttons (a day's detail button, say) act as an item's do.
                Walk(element is ViewCell cell ? cell.View : element, depth + 2, nodes, true);
            }
            else
            {
                Walk(element, depth, nodes, false);
            }
        }
        else
        {
            nodes.Add(new Node { Line = new string(' ', depth * 2) + (prefix.Length > 0 ? prefix : "label: ") + content });
        }
    }

    void WalkItem(Element owner, object item, object content, int depth, List<Node> nodes, Action select)
    {
        string pad = new string(' ', depth * 2 + 2);
        View view = content as View;
        List<string> texts;
        switch (content)
        {
            case TextCell textCell:
                texts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
                break;
            case SwitchCell switchCell:
                texts = new List<string> { switchCell.Text + (switchCell.On ? " (on)" : " (off)") };
                break;
            case EntryCell entryCell:
                texts = new List<string> { entryCell.Label + ": " + entryCell.Text };
                break;
            case ViewCell viewCell:
                view = viewCell.View;
                texts = view == null ? new List<string>() : Texts(view).ToList();
                break;
            case Element element:
                texts = Texts(element).ToList();
                break;
            default:
                texts = new List<string> { (content ?? item)?.ToString() };
                break;
        }
        if (view != null && !view.IsVisible)
        {
            return;
        }
        string joined = string.Join(" | ", texts);
        bool selected = owner is SelectableItemsView s && (s.SelectedItem == item || s.SelectedItems?.Contains(item) == true)
            || owner is ListView l && l.SelectedItem == item;
        nodes.Add(new Node { Line = pad + "item: " + joined + (selected ? "  (selected)" : ""), Names = texts.Append(joined).ToArray(), Tap = select });
        if (view != null)
        {
            Walk(view, depth + 2, nodes, true);
        }
    }

    /// <summary>Creates an item's view from its template (or selector) with the item bound.</summary>
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, Tuple<DataTemplate, object>> Realized = new();

    static object Realize(DataTemplate template, object item, Element owner)
    {
        if (template is DataTemplateSelector selector)
        {
            template = selector.SelectTemplate(item, owner);
        }
        if (template == null)
        {
            return item;
        }
        // A row keeps its realised cell while its item stays, as a phone keeps the cells on screen
        // (so a ticked check box or radio button in a row stays ticked).
        if (item != null && !item.GetType().IsValueType && !(item is string) && Realized.TryGetValue(item, out var kept) && kept.Item1 == template)
        {
            return kept.Item2;
        }
        var content = template.CreateContent();
        if (content is Element element)
        {
            element.Parent = owner;
            element.BindingContext = item;
        }
        if (item != null && !item.GetType().IsValueType && !(item is string))
        {
            Realized.AddOrUpdate(item, Tuple.Create(template, content));
        }
        return content;
    }

    static void Select(ItemsView items, object item)
    {
        if (items is not SelectableItemsView selectable || selectable.SelectionMode == SelectionMode.None)
        {
            // Selecting in a view whose SelectionMode is None throws, where a phone would ignore
            // the tap.
            throw new InvalidOperationException("its items cannot be selected");
        }
        if (selectable.SelectionMode == SelectionMode.Single)
        {
            selectable.SelectedItem = item;
        }
        else if (selectable.SelectedItems.Contains(item))
        {
            selectable.SelectedItems.Remove(item);
        }
        else
        {
            selectable.SelectedItems.Add(item);
        }
    }

    /// <summary>The visible texts inside an element, in order.</summary>
    static IEnumerable<string> Texts(Element element, bool images = false)
    {
        if (element is VisualElement visual && !visual.IsVisible)
        {
            yield break;
        }
        string text = element switch
        {
            Label label => label.FormattedText != null ? label.FormattedText.ToString() : label.Text,
            Button button => button.Text ?? ImageName(button.ImageSource),
            ImageButton imageButton when images => ImageName(imageButton.Source),
            InputView input => string.IsNullOrEmpty(input.Text) ? input.Placeholder : input.Text,
            Image image when images => ImageName(image.Source),
            _ => null,
        };
        if (!string.IsNullOrEmpty(text))
        {
            yield return text;
            yield break;
        }
        var children = element is SwipeView swipe ? new[] { swipe.Content } : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();
        foreach (var child in children.Where(c => c != null))
        {
            foreach (var t in Texts(child, images))
            {
                yield return t;
            }
        }
    }

    /// <summary>
    /// The text of the label that names a switch or check box: in a grid the one in its own row and
    /// column, else the label next to it in its layout.
    /// </summary>
    static string Beside(View view)
    {
        if (view.Parent is not Layout layout)
        {
            return null;
        }
        if (layout is Grid)
        {
            var cell = layout.Children.OfType<Label>().FirstOrDefault(l => Grid.GetRow(l) == Grid.GetRow(view) && Grid.GetColumn(l) == Grid.GetColumn(view));
            if (cell != null)
            {
                return cell.Text;
            }
        }
        int index = layout.Children.IndexOf(view);
        var next = index + 1 < layout.Children.Count ? layout.Children[index + 1] as Label : null;
        var previous = index > 0 ? layout.Children[index - 1] as Label : null;
        return (next ?? previous)?.Text;
    }

    static string ImageName(ImageSource source) => source switch
    {
        FileImageSource file => file.File,
        UriImageSource uri => uri.Uri?.ToString(),
        FontImageSource font => font.Glyph,
        null => null,
        _ => source.GetType().Name,
    };

    static void Click(IButton button)
    {
        // Only Clicked is raised. A phone's button handler also raises Pressed and Released around
        // it.
        button.Clicked();
    }

    static void Type(InputView input, string value)
    {
        // The whole value is set at once, so TextChanged fires once rather than per keystroke.
        input.Text = value;
    }
}
