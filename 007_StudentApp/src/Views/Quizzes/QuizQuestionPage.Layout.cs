/*
 * Builds the quiz question screen entirely in code and binds it to the page's BindingContext by
 * property path. A header shows a bound title and has a transparent tap area over it. Below sit
 * timer and result banners, then a scroll area holding resource and link lists, four question
 * panels and an answer explanation. Each panel appears only when its flag is true. Previous and
 * next bars sit at the bottom. The constructor builds the tree first and only then sets
 * platform-specific padding; the fields keep references to the created controls.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using SkiaSharp;

namespace StudentApp.Views.Quizzes
{
    public partial class QuizQuestionPage : ContentPage
    {
        private Image backButton;
        private Label titleLabel;
        private ListView ResourceListView;
        private ListView LinksListView;
        private StackLayout StackChoiceType1;
        private ListView ChoiceListView;
        private StackLayout StackBlanksType2;
        private FlexLayout FlexBlanks;
        private StackLayout StackMultipleType3;
        private ListView MultipleListView;
        private StackLayout StackSingleType4;
        private StackLayout StackAnswerExplanation;

        #region CTOR.DTOR
        /// <summary>
        /// Other platforms keep the default padding; iOS gets 20 units of top space and Android
        /// none.
        /// </summary>
        public QuizQuestionPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = new Thickness(0, 20, 0, 0);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                this.Padding = new Thickness(0, 0, 0, 0);
            }
        }
        #endregion

        #region layout
        /// <summary>
        /// Builds the tree into rootLayout and assigns it to Content last. Every binding path
        /// resolves against whatever BindingContext the page later receives, so nothing displays
        /// until one is set.
        /// </summary>
        private void InitializeComponent()
        {
            var pageBackground = Color.FromHex("#F0F0F0");
            var accentColor = Color.FromHex("#2D9CDB");

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = pageBackground;

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                BackgroundColor = pageBackground
            };

            // header
            var headerGrid = new Grid { BackgroundColor = Color.White };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            backButton = new Image
            {
                Source = ImageSource.FromFile("back.png"),
                Margin = new Thickness(10, 0, 0, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(backButton, 0, 0);

            var backTapButton = new Button
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            backTapButton.Clicked += Button_Back;
            headerGrid.Children.Add(backTapButton);

            titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = accentColor,
                BackgroundColor = Color.Transparent
            };
            titleLabel.SetBinding(Label.TextProperty, "QuestionTitle");
            headerGrid.Children.Add(titleLabel, 1, 0);

            var headerLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Grid.SetColumn(headerLine, 0);
            Grid.SetColumnSpan(headerLine, 3);
            headerGrid.Children.Add(headerLine);
            rootLayout.Children.Add(headerGrid);

            // timer and result
            var timerLabel = CreateBannerLabel();
            timerLabel.SetBinding(IsVisibleProperty, "IsTimerEnabled");
            timerLabel.SetBinding(Label.TextProperty, "TimerText");
            timerLabel.BackgroundColor = accentColor;
            timerLabel.TextColor = Color.White;
            rootLayout.Children.Add(timerLabel);

            var resultLabel = CreateBannerLabel();
            resultLabel.SetBinding(IsVisibleProperty, "IsResultVisible");
            resultLabel.SetBinding(Label.TextProperty, "ResultText");
            resultLabel.SetBinding(BackgroundColorProperty, "ResultColor");
            resultLabel.TextColor = Color.FromHex("#4293CF");
            rootLayout.Children.Add(resultLabel);

            // content
            var scrollView = new ScrollView
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = pageBackground
            };
            var contentLayout = new StackLayout
            {
                Padding = new Thickness(0, 14, 0, 14),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = pageBackground,
                Spacing = 0
            };

            var resourcesLinksLabel = new Label
            {
                TextColor = Color.FromHex("#3C3C43"),
                FontSize = 14,
                Margin = new Thickness(16, 8, 16, 8),
                FontAttributes = FontAttributes.Bold
            };
            resourcesLinksLabel.SetBinding(Label.TextProperty, Translate("Common_ResourcesLinks"));
            resourcesLinksLabel.SetBinding(IsVisibleProperty, "IsResourcesAndLinksVisible");
            contentLayout.Children.Add(resourcesLinksLabel);

            ResourceListView = CreateListView("ResourcesListViewHeight", "SelectedQuestion.QuestionResources");
            ResourceListView.ItemSelected += ResourceListView_ItemSelected;
            ResourceListView.SetBinding(IsVisibleProperty, "IsResourcesVisible");
            ResourceListView.ItemTemplate = new DataTemplate(CreateResourceCell);
            contentLayout.Children.Add(ResourceListView);

            LinksListView = CreateListView("LinksListViewHeight", "SelectedQuestion.QuestionResourceLinks");
            LinksListView.ItemSelected += LinksListView_ItemSelected;
            LinksListView.SetBinding(IsVisibleProperty, "IsLinksVisible");
            LinksListView.ItemTemplate = new DataTemplate(CreateLinkCell);
            contentLayout.Children.Add(LinksListView);

            contentLayout.Children.Add(CreateSeparator());

            // choice question
            StackChoiceType1 = CreateQuestionStack("IsChoice", new Thickness(0, 14, 0, 14));
            StackChoiceType1.Children.Add(CreateDescriptionLabel());
            ChoiceListView = CreateListView("QuestionChoicesHeight", "SelectedQuestion.QuestionChoices");
            ChoiceListView.ItemSelected += ChoiceListView_ItemSelected;
            ChoiceListView.ItemTemplate = new DataTemplate(CreateChoiceCell);
            StackChoiceType1.Children.Add(ChoiceListView);
            StackChoiceType1.Children.Add(CreateMarksLabel());
            contentLayout.Children.Add(StackChoiceType1);

            // blanks question
            StackBlanksType2 = CreateQuestionStack("IsBlanks", new Thickness(14));
            FlexBlanks = new FlexLayout
            {
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.Start
            };
            StackBlanksType2.Children.Add(FlexBlanks);
            StackBlanksType2.Children.Add(CreateMarksLabel());
            contentLayout.Children.Add(StackBlanksType2);

            // multiple answer question
            StackMultipleType3 = CreateQuestionStack("IsMultiple", new Thickness(0, 14, 0, 14));
            StackMultipleType3.Children.Add(CreateDescriptionLabel());
            MultipleListView = CreateListView("QuestionChoicesHeight", "SelectedQuestion.QuestionChoices");
            MultipleListView.ItemSelected += MultipleListView_ItemSelected;
            MultipleListView.ItemTemplate = LoadDataTemplate();
            StackMultipleType3.Children.Add(MultipleListView);
            StackMultipleType3.Children.Add(CreateMarksLabel());
            contentLayout.Children.Add(StackMultipleType3);

            // single answer question
            StackSingleType4 = CreateQuestionStack("IsSingle", new Thickness(14));
            StackSingleType4.Children.Add(CreateDescriptionLabel());
            var answerEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                PlaceholderColor = Color.FromHex("#BFBFBF"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(4),
                FontSize = 14
            };
            answerEditor.SetBinding(Editor.PlaceholderProperty, Translate("QuizQuestionPage_TypeYourAnswers"));
            answerEditor.SetBinding(Editor.TextProperty, "SingleAnswerText", BindingMode.TwoWay);
            var answerFrame = new Frame
            {
                Padding = new Thickness(1),
                BorderColor = Color.DarkGray,
                BackgroundColor = Color.White,
                CornerRadius = 2,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(16, 0, 16, 0),
                HasShadow = false,
                Content = answerEditor
            };
            StackSingleType4.Children.Add(answerFrame);
            StackSingleType4.Children.Add(CreateMarksLabel());
            contentLayout.Children.Add(StackSingleType4);

            contentLayout.Children.Add(CreateSeparator());

            // answer explanation
            StackAnswerExplanation = CreateQuestionStack("IsExplanationVisible", new Thickness(14));
            var explanationTitleLabel = new Label
            {
                TextColor = Color.FromHex("#3C3C43"),
                FontSize = 14,
                Margin = new Thickness(16, 0, 16, 0),
                FontAttributes = FontAttributes.Bold
            };
            explanationTitleLabel.SetBinding(Label.TextProperty, Translate("QuizQuestionPage_AnswerExplanation"));
            StackAnswerExplanation.Children.Add(explanationTitleLabel);
            var explanationLabel = new Label
            {
                TextColor = Color.FromHex("#3C3C43"),
                FontSize = 12,
                Margin = new Thickness(16, 0, 16, 0)
            };
            explanationLabel.SetBinding(Label.TextProperty, "AnswerExplanation");
            StackAnswerExplanation.Children.Add(explanationLabel);
            contentLayout.Children.Add(StackAnswerExplanation);

            var explanationLine = CreateSeparator();
            explanationLine.SetBinding(IsVisibleProperty, "IsExplanationVisible");
            contentLayout.Children.Add(explanationLine);

            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);

            // navigation
            var navigationGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 1
            };
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            navigationGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var previousLabel = CreateNavigationLabel("IsPreviousVisible", "Common_Previous", accentColor, Previous_Tapped);
            navigationGrid.Children.Add(previousLabel, 0, 0);
            var nextLabel = CreateNavigationLabel("IsNextVisible", "Common_Next", accentColor, Next_Tapped);
            navigationGrid.Children.Add(nextLabel, 1, 0);
            rootLayout.Children.Add(navigationGrid);

            Content = rootLayout;
        }

        /// <summary>
        /// Wraps TranslateExtension as a markup extension and calls ProvideValue with a null
        /// service provider. The returned binding carries the localized text for the key, so
        /// SetBinding can use it like any path binding.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Label CreateBannerLabel()
        {
            return new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 39,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// Height is bound to a view-model value such as QuestionChoicesHeight rather than measured
        /// from rows, and the scroll bar is hidden. As a result, the outer ScrollView carries the
        /// scrolling of the whole content.
        /// </summary>
        private static ListView CreateListView(string heightPath, string itemsPath)
        {
            var listView = new ListView
            {
                Margin = new Thickness(0),
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                RowHeight = 40,
                VerticalOptions = LayoutOptions.Start
            };
            listView.SetBinding(HeightRequestProperty, heightPath);
            listView.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            return listView;
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.DarkGray
            };
        }

        /// <summary>
        /// IsEnabled is bound to IsQuestionView, so when that is false the whole panel, including
        /// its lists and editor, stops taking input while staying visible. Callers pass only
        /// vertical padding, such as (0,14,0,14), for list panels and uniform padding of 14 for the
        /// others.
        /// </summary>
        private static StackLayout CreateQuestionStack(string visiblePath, Thickness padding)
        {
            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                Padding = padding,
                Spacing = 8,
                BackgroundColor = Color.White
            };
            stack.SetBinding(IsVisibleProperty, visiblePath);
            stack.SetBinding(IsEnabledProperty, "IsQuestionView");
            return stack;
        }

        private static Label CreateDescriptionLabel()
        {
            var label = new Label
            {
                TextColor = Color.FromHex("#3C3C43"),
                FontSize = 14,
                Margin = new Thickness(16, 0, 16, 0),
                FontAttributes = FontAttributes.Bold
            };
            label.SetBinding(Label.TextProperty, "SelectedQuestion.QuestionDescriptionDisplay");
            return label;
        }

        /// <summary>
        /// Right-aligned small grey text bound to MarksAvailable, shared by all four question
        /// panels.
        /// </summary>
        private static Label CreateMarksLabel()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.FromHex("#878787"),
                FontSize = 10,
                Margin = new Thickness(16, 0)
            };
            label.SetBinding(Label.TextProperty, "MarksAvailable");
            return label;
        }

        /// <summary>
        /// Uses a label with a single-tap gesture as a button. The tapped handler runs on each tap,
        /// and the label hides itself when its visibility flag is false.
        /// </summary>
        private static Label CreateNavigationLabel(string visiblePath, string textKey, Color backgroundColor, EventHandler tapped)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                BackgroundColor = backgroundColor,
                FontSize = 16,
                HeightRequest = 44
            };
            label.SetBinding(IsVisibleProperty, visiblePath);
            label.SetBinding(Label.TextProperty, Translate(textKey));
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.Tapped += tapped;
            label.GestureRecognizers.Add(tapGesture);
            return label;
        }
        #endregion
    }
}
