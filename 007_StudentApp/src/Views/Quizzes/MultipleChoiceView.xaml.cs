/*
 * Renders one multiple-choice quiz question from a bound Question: the question text, a column of
 * web views showing each choice's HTML, and a matching column of radio buttons. The work happens
 * in the property-changed callback when a Question is assigned. A non-empty QuizQuestionAnswer
 * produces a read-only review with a right/wrong image and the correct choice's HTML. An empty one
 * produces clickable radio buttons that write their checked state back into
 * QuizQuestionAnswerUpdated at the same position. Exceptions thrown inside the build are logged
 * rather than rethrown.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Plugin.InputKit.Shared.Controls;
using StudentApp.Helpers;
using StudentApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleChoiceView : ContentView
    {
        /// <summary>
        /// Setting this through code or a binding raises the change callback below, which builds
        /// the view's controls.
        /// </summary>
        public Question QuestionChoicesList
        {
            get { return (Question)GetValue(QuestionChoicesListProperty); }
            set { SetValue(QuestionChoicesListProperty, value); }
        }

        /// <summary>
        /// Registered two-way with a null default, so the change callback runs on the first
        /// non-null assignment.
        /// </summary>
        public static BindableProperty QuestionChoicesListProperty = BindableProperty.Create("QuestionChoicesList",
            typeof(Question), typeof(MultipleChoiceView), null, BindingMode.TwoWay, null,
            questionsChoicesListPropertyChanged);

        /// <summary>
        /// Choices are matched to answers by position: questionlengh counts choices as they are
        /// processed, so the n-th choice reads entry n of QuizQuestionAnswer or
        /// QuizQuestionAnswerUpdated.
        /// </summary>
        public static void questionsChoicesListPropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            var id = (MultipleChoiceView)bindable;
            var question = newValue as Question;

            // This runs before the try block, so an exception thrown here does not reach the
            // logging handler below.
            id.Question.Text = WebUtility.HtmlDecode(question.QuestionDescription);
            int questionlengh = 0;

            bool answers;

            // Ends up holding the last choice flagged correct, and stays empty if no choice is
            // flagged.
            string correctAnswerText = "";

            try
            {
                // This count alone chooses the mode: entries present means the question was
                // already answered and is shown for review; none means it is still open for input.
                if (question.QuizQuestionAnswer.Count > 0)
                {
                    foreach (var reply in question.QuestionChoices)
                    {
                        if (reply.isCorrectAnswer)
                        {
                            correctAnswerText = reply.ChoiceDescription;
                        }


                        // The stored answer is lowercased before comparing, so "True" and "true"
                        // both count as selected. The image is set only for selected choices, so
                        // if several are selected the last one decides between "checkedQuiz" and
                        // "cancel".
                        if ((question.QuizQuestionAnswer.Count > 0) &&
                            (question.QuizQuestionAnswer[questionlengh].Answer.ToLower() == "true"))
                        {
                            if (reply.isCorrectAnswer)
                            {
                                id.correctAnswerImage.Source = "checkedQuiz";
                            }
                            else
                            {
                                id.correctAnswerImage.Source = "cancel";
                            }

                            answers = true;
                        }
                        else
                        {
                            answers = false;
                        }

                        var choiceDescription = new HtmlWebViewSource
                        {
                            Html = WebUtility.HtmlDecode(reply.ChoiceDescription)
                        };

                        // A choice containing an inline data:image URI is shown as an image. The
                        // appended CSS forces the image to full width and 200px high, inside a
                        // view 220 high.
                        if (reply.ChoiceDescription.Contains("data:image"))
                        {
                            choiceDescription = new HtmlWebViewSource
                            {
                                Html = WebUtility.HtmlDecode(reply.ChoiceDescription) +
                                       "<style>img { width:100%; height: 200px; }</style>"
                            };
                            var webView = new CustomControls.LoadURL
                            {
                                Source = choiceDescription,
                                IsEnabled = false,
                            };
                            webView.VerticalOptions = LayoutOptions.FillAndExpand;
                            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                            webView.HeightRequest = 220;
                            id.webViewGroup.Children.Add(webView);

                            // These spacing and margin values are set on the shared groups, not
                            // per row, so once any choice has an image they apply to every row in
                            // both columns.
                            id.radioButtonGroup.Spacing = 238;
                            id.webViewGroup.Spacing = 30;

                            id.radioButtonGroup.Margin = new Thickness(0, 88, 0, 0);

                            id.correctAnswers.HeightRequest = 250;
                            id.correctAnswers.WidthRequest = 250;

                            // An image choice has no text label; only the checked state and the
                            // web view beside it identify it.
                            id.radioButtonGroup.Children.Add(new RadioButton
                            {
                                Text = "",
                                Color = Color.FromHex("#3C97CE"),
                                IsChecked = answers,
                                IsEnabled = false
                            });
                        }
                        else
                        {
                            var webView = new CustomControls.LoadURL
                            {
                                Source = choiceDescription,
                                IsEnabled = false,
                            };
                            webView.VerticalOptions = LayoutOptions.FillAndExpand;
                            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                            id.webViewGroup.Children.Add(webView);

                            // The plain-text label is drawn transparent, so the visible wording
                            // comes from the web view next to the button.
                            id.radioButtonGroup.Children.Add(new RadioButton
                            {
                                Text = HtmlToPlainText(reply.ChoiceDescription),
                                TextColor = Color.Transparent,
                                TextFontSize = 19,
                                Color = Color.FromHex("#3C97CE"),
                                IsChecked = answers,
                                IsEnabled = false
                            });
                        }

                        // Review mode is display-only, so the whole group is disabled as well as
                        // each button.
                        id.radioButtonGroup.IsEnabled = false;
                        questionlengh++;
                    }

                    id.correctAnswerStack.IsVisible = true;
                    var correctAnswer = new HtmlWebViewSource
                    {
                        Html = WebUtility.HtmlDecode(correctAnswerText)
                    };

                    // The image styling here matches the choice rendering above.
                    if (correctAnswerText.Contains("data:image"))
                    {
                        correctAnswer = new HtmlWebViewSource
                        {
                            Html = WebUtility.HtmlDecode(correctAnswerText) +
                                   "<style>img { width:100%; height: 200px; }</style>"
                        };
                    }
                    else
                    {
                        // The height is derived from the HTML length: a 40-character decoded
                        // string gives a HeightRequest of 42.
                        id.correctAnswerStack.HeightRequest = correctAnswer.Html.Length + 2;
                    }

                    id.correctAnswers.Source = correctAnswer;
                }
                else
                {
                    // In answering mode there is no correct answer to reveal, so the stack is
                    // hidden.
                    id.correctAnswerStack.IsVisible = false;
                    foreach (var reply in question.QuestionChoices)
                    {
                        var choiceDescription = new HtmlWebViewSource
                        {
                            Html = WebUtility.HtmlDecode(reply.ChoiceDescription)
                        };

                        var htmlValueString = "";

                        if (reply.ChoiceDescription.Contains("data:image"))
                        {
                            choiceDescription = new HtmlWebViewSource
                            {
                                Html = WebUtility.HtmlDecode(reply.ChoiceDescription) +
                                       "<style>img { width:100%; height: 200px; }</style>"
                            };
                            var webView = new CustomControls.LoadURL
                            {
                                Source = choiceDescription,
                                IsEnabled = false,
                            };
                            webView.VerticalOptions = LayoutOptions.FillAndExpand;
                            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                            webView.HeightRequest = 220;
                            id.webViewGroup.Children.Add(webView);

                            id.radioButtonGroup.Spacing = 238;
                            id.webViewGroup.Spacing = 30;

                            id.radioButtonGroup.Margin = new Thickness(0, 88, 0, 0);
                        }
                        else
                        {
                            var webView = new CustomControls.LoadURL
                            {
                                Source = choiceDescription,
                                IsEnabled = false,
                            };

                            webView.VerticalOptions = LayoutOptions.FillAndExpand;
                            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                            id.webViewGroup.Children.Add(webView);
                            htmlValueString = HtmlToPlainText(reply.ChoiceDescription);
                        }

                        var newRadioButton = new RadioButton
                        {
                            Text = htmlValueString,
                            TextColor = Color.Transparent,
                            TextFontSize = 19,
                            Color = Color.FromHex("#3C97CE"),
                        };
                        // TabIndex stores the choice's position so the click handler can find the
                        // matching answer entry later.
                        newRadioButton.TabIndex = questionlengh;
                        // QuizQuestionAnswerUpdated needs at least as many entries as there are
                        // choices. A missing entry throws here, the catch logs it, and no buttons
                        // are added for that choice or any after it.
                        if (((Question)newValue).QuizQuestionAnswerUpdated[newRadioButton.TabIndex].Answer.ToLower() ==
                            "true")
                        {
                            newRadioButton.IsChecked = true;
                        }
                        else
                        {
                            newRadioButton.IsChecked = false;
                        }

                        // bool.ToString writes "True" or "False", which the lowercase comparison
                        // above reads back correctly the next time the view is built.
                        newRadioButton.Clicked += (sender, e) =>
                        {
                            ((Question)newValue).QuizQuestionAnswerUpdated[newRadioButton.TabIndex].Answer =
                                (sender as RadioButton).IsChecked.ToString();
                        };
                        id.radioButtonGroup.Children.Add(newRadioButton);

                        questionlengh++;
                    }
                }
            }
            catch(Exception ex)
            {
                // The controls built before the exception stay in the view.
                LoggerHelper.LogException(ex);
            }
        }
        
        
        /// <summary>
        /// Converts choice HTML into label text in four passes: decode entities, collapse runs
        /// between tags, turn br tags into newlines, then strip all remaining tags. For example,
        /// "&lt;p&gt;A&lt;br/&gt;B&lt;/p&gt;" becomes "A", a newline, then "B".
        /// </summary>
        static string HtmlToPlainText(string html)
        {
            // The middle group matches any run of non-word characters, not only whitespace, so
            // punctuation between a closing and an opening tag is removed too.
            Regex tagWhiteSpace = new Regex(@"(>|$)(\W|\n|\r)+<",
                RegexOptions.Multiline);
            // Also matches an unclosed tag that runs to the end of a line.
            Regex stripFormatting = new Regex(@"<[^>]*(>|$)",
                RegexOptions.Multiline);

            // Matches br or BR with at most one space and one slash, such as "<br>", "<br/>" and
            // "<BR />".
            Regex lineBreak = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>",
                RegexOptions.Multiline);
            string text = html;
            // Decoding happens first, so entity-encoded markup such as "&lt;b&gt;" turns into a
            // real tag and is stripped by the later passes.
            text = WebUtility.HtmlDecode(text);

            //Remove tag whitespace/line breaks
            text = tagWhiteSpace.Replace(text, "><");

            //Replace <br /> with line breaks
            text = lineBreak.Replace(text, Environment.NewLine);

            //Strip formatting tags
            text = stripFormatting.Replace(text, string.Empty);
            return text;
        }
        
        /// <summary>
        /// InitializeComponent creates the named elements (Question, webViewGroup,
        /// radioButtonGroup, correctAnswers and the rest) that the change callback fills in.
        /// </summary>
        public MultipleChoiceView()
        {
            InitializeComponent();
        }
    }
}
