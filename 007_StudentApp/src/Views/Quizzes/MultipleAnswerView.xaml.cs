/*
 * Renders one multiple-answer quiz question from the Question bound to QuestionChoicesList. Each
 * time that property changes, the static callback decodes the question text. For each choice it
 * adds a LoadURL web view showing the choice's HTML to webViewGroup and a checkbox to
 * checkBoxGroup, so the two stacks line up row by row. When QuizQuestionAnswer has entries, the
 * question is shown marked: the checkboxes are disabled and colored by correctness, and a summary
 * of the correct answers appears. Otherwise the checkboxes stay live and write each change back
 * into QuizQuestionAnswerUpdated at the choice's position.
 */
using CarouselView.FormsPlugin.Abstractions;
using Plugin.InputKit.Shared.Controls;
using StudentApp.Models;
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LabelHtml.Forms.Plugin.Abstractions;
using StudentApp.CustomControls;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace StudentApp.Views.Quizzes
{
    public partial class MultipleAnswerView : ContentView
    {
        public Models.Question QuestionChoicesList
        {
            get { return (Models.Question)GetValue(QuestionChoicesListProperty); }
            set { SetValue(QuestionChoicesListProperty, value); }
        }

        /// <summary>
        /// The binding is OneWay because the view never assigns this property back, though in
        /// answering mode it does edit answer entries inside the bound Question.
        /// </summary>
        public static BindableProperty QuestionChoicesListProperty = BindableProperty.Create(nameof(QuestionChoicesList),
                                                                         typeof(Models.Question), typeof(MultipleAnswerView),
                                                                         default, BindingMode.OneWay, propertyChanged: questionsChoicesListPropertyChanged);

        /// <summary>
        /// Both answer lists are read by choice position, so the list in use needs at least as many
        /// entries as QuestionChoices. A shorter list, or a null QuizQuestionAnswer, throws inside
        /// the try; the exception is logged and the rows added so far stay in place.
        /// </summary>
        public static void questionsChoicesListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MultipleAnswerView view = (MultipleAnswerView)bindable;
            Models.Question context = newValue as Models.Question;
            // Clearing the binding leaves nothing to show.
            if (context == null)
                return;
            view.Question.Text = System.Net.WebUtility.HtmlDecode(context.QuestionDescription);

            // Position of the current choice, used to pair it with its answer entry.
            int choiceCount = 0;
            bool isChecked;
            // Starts true and is cleared by a ticked wrong choice or an unticked right one, so it
            // stays true only when the ticked set equals the correct set. For example, if A and C
            // are correct and only A is ticked, the unticked C clears it.
            bool answeredCorrectly = true;
            // Collects every correct choice's description for the summary web view shown after the
            // loop.
            string correctAnswer = "";
            Color checkBoxColor = Color.FromHex("#3C97CE");
            CheckBox.CheckType checkBoxType = CheckBox.CheckType.Material;
            try
            {
                // Answers are already recorded, so the question is shown marked and read-only.
                if (context.QuizQuestionAnswer.Count > 0)
                {

                    foreach (QuestionChoice choice in context.QuestionChoices)
                    {
                        checkBoxType = CheckBox.CheckType.Material;
                        if (choice.isCorrectAnswer)
                        {
                            checkBoxColor = Color.FromHex("#6CA42D");
                            if (correctAnswer.Length > 0)
                            {
                                // A second correct choice turns "A" into "A\n, C".
                                correctAnswer += "\n, " + choice.ChoiceDescription;
                            }
                            else
                            {
                                correctAnswer = choice.ChoiceDescription;
                            }
                            
                        }
                        else
                        {
                            checkBoxColor = Color.FromHex("#3C97CE");
                        }
                        // The comparison ignores case because the checkbox handler below stores
                        // bool.ToString() values, which are "True" or "False".
                        if (context.QuizQuestionAnswer[choiceCount].Answer.ToLower() == "true")
                        {
                            if (choice.isCorrectAnswer)
                            {
                                // correctAnswerImage set here is replaced after the loop by the
                                // result for the question as a whole.
                                view.correctAnswerImage.Source = "checkedQuiz";
                                checkBoxColor = Color.FromHex("#6CA42D");
                                checkBoxType = CheckBox.CheckType.Material;
                            }
                            else
                            {
                                view.correctAnswerImage.Source = "cancel";
                                answeredCorrectly = false;
                                checkBoxColor = Color.Red;
                                checkBoxType = CheckBox.CheckType.Cross;
                            }
                            isChecked = true;
                        }
                        else
                        {
                            isChecked = false;
                            if (choice.isCorrectAnswer)
                                answeredCorrectly = false;
                        }

                        HtmlWebViewSource wvs = new HtmlWebViewSource();
                        wvs.Html = System.Net.WebUtility.HtmlDecode(choice.ChoiceDescription);
                        // Choices containing an inline data image get a fixed-height web view with
                        // the image stretched to full width, and an unlabeled checkbox.
                        if (choice.ChoiceDescription.Contains("data:image"))
                        {
                            wvs = new HtmlWebViewSource();
                            wvs.Html = System.Net.WebUtility.HtmlDecode(choice.ChoiceDescription) + "<style>img { width:100%; height: 200px; }</style>";
                            LoadURL newWebView = new LoadURL()
                            {
                                Source = wvs,
                                HeightRequest = 220,
                                IsEnabled = false,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            view.webViewGroup.Children.Add(newWebView);
                            // These spacings and the 88 top margin are set together with the 220
                            // height above, so that checkboxes and image rows stay level; changing
                            // one means rechecking the others.
                            view.checkBoxGroup.Spacing = 238;
                            view.webViewGroup.Spacing = 30;
                            view.checkBoxGroup.Margin = new Thickness(0,88,0,0);
                            view.correctAnswers.HeightRequest = 250;
                            view.correctAnswers.WidthRequest = 250;
                            CheckBox newCheckBox = new CheckBox();
                            newCheckBox.Text = "";
                            newCheckBox.TextColor = Color.Transparent;
                            newCheckBox.Color = checkBoxColor;
                            newCheckBox.Type = checkBoxType;
                            newCheckBox.IsChecked = isChecked;
                            newCheckBox.IsEnabled = false;
                            view.checkBoxGroup.Children.Add(newCheckBox);
                        }
                        else
                        {
                            LoadURL newWebView = new LoadURL()
                            {
                                Source = wvs,
                                IsEnabled = false,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            view.webViewGroup.Children.Add(newWebView);
                            CheckBox newCheckBox = new CheckBox();
                            // The label text is transparent, so only the box shows beside the web
                            // view while the label still takes up layout space.
                            newCheckBox.Text = HtmlToPlainText(choice.ChoiceDescription);
                            newCheckBox.TextColor = Color.Transparent;
                            newCheckBox.Color = checkBoxColor;
                            newCheckBox.TextFontSize = 19;
                            newCheckBox.Type = checkBoxType;
                            newCheckBox.IsChecked = isChecked;
                            newCheckBox.IsEnabled = false;
                            view.checkBoxGroup.Children.Add(newCheckBox);
                        }
                        // Set on every pass, with the same result each time, so all marked
                        // checkboxes stay read-only.
                        view.checkBoxGroup.IsEnabled = false;

                        choiceCount++;
                    }
                    // Replaces any per-choice icon with the result for the whole question.
                    view.correctAnswerImage.Source = answeredCorrectly ? "checkedQuiz" : "cancel";
                    view.correctAnswerStack.IsVisible = true;
                    HtmlWebViewSource wvs2 = new HtmlWebViewSource();
                    wvs2.Html = System.Net.WebUtility.HtmlDecode(correctAnswer);
                    
                    if (correctAnswer.Contains("data:image"))
                    {
                        wvs2 = new HtmlWebViewSource();
                        wvs2.Html = System.Net.WebUtility.HtmlDecode(correctAnswer) + "<style>img { width:100%; height: 200px; }</style>";
                    }
                    else
                    {
                        // Text-only summaries get a height of the HTML length plus 2; a
                        // 40-character summary gives 42. Image summaries keep their default
                        // height.
                        view.correctAnswerStack.HeightRequest = wvs2.Html.Length + 2;
                    }
                    view.correctAnswers.Source = wvs2;
                    
                }
                else
                {
                    // No answers recorded yet, so the summary is hidden and the checkboxes stay
                    // editable.
                    view.correctAnswerStack.IsVisible = false;
                    foreach (QuestionChoice choice in context.QuestionChoices)
                    {
                        HtmlWebViewSource wvs = new HtmlWebViewSource();
                        wvs.Html = System.Net.WebUtility.HtmlDecode(choice.ChoiceDescription);
                        // Stays empty for image choices, which leaves their checkbox unlabeled.
                        string html = "";
                        if (choice.ChoiceDescription.Contains("data:image"))
                        {
                            wvs = new HtmlWebViewSource();
                            wvs.Html = System.Net.WebUtility.HtmlDecode(choice.ChoiceDescription) + "<style>img { width:100%; height: 200px; }</style>";
                            LoadURL newWebView = new LoadURL()
                            {
                                Source = wvs,
                                HeightRequest = 220,
                                IsEnabled = false,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            view.webViewGroup.Children.Add(newWebView);
                            view.checkBoxGroup.Spacing = 238;
                            view.webViewGroup.Spacing = 30;
                            view.checkBoxGroup.Margin = new Thickness(0, 88, 0, 0);
                            
                        }
                        else
                        {
                            LoadURL newWebView = new LoadURL()
                            {
                                Source = wvs,
                                IsEnabled = false,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            };
                            view.webViewGroup.Children.Add(newWebView);
                            html = HtmlToPlainText(choice.ChoiceDescription);
                        }
                        
                        CheckBox newCheckBox = new CheckBox();
                        newCheckBox.Text = html;
                        newCheckBox.TextColor = Color.Transparent;
                        newCheckBox.Color = Color.FromHex("#3C97CE");
                        newCheckBox.TextFontSize = 17;
                        newCheckBox.Type = CheckBox.CheckType.Material;
                        // TabIndex carries the choice position, which the handler uses to find
                        // this checkbox's answer entry.
                        newCheckBox.TabIndex = choiceCount;
                        if ((newValue as Models.Question).QuizQuestionAnswerUpdated[newCheckBox.TabIndex].Answer.ToLower() == "true")
                        {
                            newCheckBox.IsChecked = true;
                        }
                        else
                        {
                            newCheckBox.IsChecked = false;
                        }

                        // Each pass declares its own newCheckBox, so each handler captures its own
                        // box and index. The stored value is "True" or "False", matching the
                        // case-insensitive reads above.
                        newCheckBox.CheckChanged += (object sender, EventArgs e) =>
                        {
                            (newValue as Models.Question).QuizQuestionAnswerUpdated[newCheckBox.TabIndex].Answer = (sender as CheckBox).IsChecked.ToString();
                        };
                        view.checkBoxGroup.Children.Add(newCheckBox);
                        choiceCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // The view keeps whatever rows were built before the failure.
                Helpers.LoggerHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Turns choice HTML into label text. For example,
        /// "&lt;p&gt;A&lt;/p&gt;\n&lt;p&gt;B&lt;br/&gt;C&lt;/p&gt;" loses the newline between the
        /// tags, gets a line break for the br, and is stripped to "AB" followed by a new line and
        /// "C".
        /// </summary>
        static string HtmlToPlainText(string html)
        {
            const string tagWhiteSpace = @"(>|$)(\W|\n|\r)+<";//matches one or more (white space or line breaks) between '>' and '<'
            const string stripFormatting = @"<[^>]*(>|$)";//match any character between '<' and '>', even when end tag is missing
            const string lineBreak = @"<(br|BR)\s{0,1}\/{0,1}>";//matches: <br>,<br/>,<br />,<BR>,<BR/>,<BR />
            var lineBreakRegex = new Regex(lineBreak, RegexOptions.Multiline);
            var stripFormattingRegex = new Regex(stripFormatting, RegexOptions.Multiline);
            var tagWhiteSpaceRegex = new Regex(tagWhiteSpace, RegexOptions.Multiline);

            // Order matters here. Decoding first means entity-encoded tags become real tags and
            // are then stripped. Line breaks must be replaced before stripping, or br tags would
            // vanish with no newline.
            var text = html;
            //Decode html specific characters
            text = System.Net.WebUtility.HtmlDecode(text);
            //Remove tag whitespace/line breaks
            text = tagWhiteSpaceRegex.Replace(text, "><");
            //Replace <br /> with line breaks
            text = lineBreakRegex.Replace(text, Environment.NewLine);
            //Strip formatting
            text = stripFormattingRegex.Replace(text, string.Empty);

            return text;
        }

        /// <summary>
        /// InitializeComponent creates the named elements (Question, checkBoxGroup, webViewGroup,
        /// correctAnswers, correctAnswerStack, correctAnswerImage) that the property callback
        /// fills.
        /// </summary>
        public MultipleAnswerView()
        {
            InitializeComponent();
        }
    }
}
