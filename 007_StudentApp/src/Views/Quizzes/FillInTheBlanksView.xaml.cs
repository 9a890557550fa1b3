/*
 * Renders a fill-in-the-blanks question as a row of word labels and blanks, where square brackets
 * in the question description mark each blank. Setting QuestionText runs questionPropertyChanged,
 * which cuts the description with SplitAndKeep and adds controls to customStack piece by piece. If
 * answers were already submitted, each blank becomes a colored read-only label; otherwise it
 * becomes an Entry that writes typed text back into the question. Blanks are matched to the answer
 * and choice lists by their position in the description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LabelHtml.Forms.Plugin.Abstractions;
using StudentApp.Helpers;
using StudentApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillInTheBlanksView : ContentView
    {
        /// <summary>
        /// Any new value runs questionPropertyChanged, which casts it to Question and reads it
        /// without a null check.
        /// </summary>
        public static BindableProperty QuestionTextProperty =
            BindableProperty.Create(
                "QuestionText",
                typeof(Question),
                typeof(FillInTheBlanksView),
                null,
                BindingMode.OneWay,
                null,
                questionPropertyChanged,
                null,
                null);

        public Question QuestionText
        {
            get
            {
                return (Question)GetValue(QuestionTextProperty);
            }
            set
            {
                SetValue(QuestionTextProperty, value);
            }
        }
        /// <summary>
        /// For "The [sun] is hot", SplitAndKeep yields "The [", "sun]" and " is hot". The first and
        /// last pieces become word labels, and "sun]" becomes blank 0. The text inside the brackets
        /// is never shown.
        /// </summary>
        public static void questionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FillInTheBlanksView sender = (FillInTheBlanksView)bindable;
            string[] delimiters = new string[] { "[", "]" };
            var description = (newValue as Question).QuestionDescription;
            int entryTextTabIndex = 0;
            string correctAnswers = "";
            var color = Color.FromHex("#575E66");

            foreach (var split in SplitAndKeep(description, delimiters))
            {
                // A piece holding "]" is the text of one blank and ends in that bracket, because
                // SplitAndKeep cuts right after each delimiter.
                if (split.Contains("]"))
                {   // display blank spaces with answers
                    // Submitted answers switch the view to review mode. Both QuizQuestionAnswer
                    // and QuestionChoices need one item per blank, in blank order.
                    if ((newValue as Question).QuizQuestionAnswer.Count > 0)
                    {
                        // The image is set again for every blank, so after the loop it shows only
                        // the result for the last blank.
                        if ((newValue as Question).QuizQuestionAnswer[entryTextTabIndex].Answer == (newValue as Question).QuestionChoices[entryTextTabIndex].ChoiceDescription)
                        {
                            sender.correctAnswerImage.Source = "checkedQuiz";
                            color = Color.FromHex("#6CA42D");
                        }
                        else
                        {
                            sender.correctAnswerImage.Source = "cancel";
                            color = Color.Red;
                        }

                        // Builds a comma-separated list of the expected choices, e.g. "sun,hot"
                        // for two blanks.
                        if (string.IsNullOrEmpty(correctAnswers))
                        {
                            correctAnswers = (newValue as Question).QuestionChoices[entryTextTabIndex].ChoiceDescription;
                        }
                        else
                        {
                            correctAnswers = $"{correctAnswers},{(newValue as Question).QuestionChoices[entryTextTabIndex].ChoiceDescription}";
                        }

                        sender.customStack.Children.Add(new HtmlLabel()
                        {
                            Text = WebUtility.HtmlDecode($" {(newValue as Question).QuizQuestionAnswer[entryTextTabIndex].Answer}"),
                            TextColor = color,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions = LayoutOptions.Center,
                            BackgroundColor = Color.FromHex("#E7EAF2"),
                            HeightRequest = 35,
                            Margin = new Thickness(0,1,3,0),
                        });
                        entryTextTabIndex = entryTextTabIndex + 1;
                    }
                    else
                    {   // display blank text entry
                        // In editing mode the Entry starts from the draft answer in
                        // QuizQuestionAnswerUpdated, which needs one item per blank.
                        Entry entryText = new Entry
                        {
                            Text = WebUtility.HtmlDecode((newValue as Question).QuizQuestionAnswerUpdated[entryTextTabIndex].Answer),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            BackgroundColor = Color.FromHex("#E7EAF2"),
                            HeightRequest = 40,
                            WidthRequest = 120,
                            Margin = new Thickness(0, 0, 3, 0),
                            TabIndex = entryTextTabIndex
                        };
                        // The handler reads the Entry's own TabIndex because the lambda captures
                        // entryTextTabIndex itself. By the time any text changes, that variable
                        // holds the total blank count, not this blank's index.
                        entryText.TextChanged += new EventHandler<TextChangedEventArgs>((object s, TextChangedEventArgs e) =>
                        {
                            (newValue as Question).QuizQuestionAnswerUpdated[entryText.TabIndex].Answer = e.NewTextValue;
                        });
                        sender.customStack.Children.Add(entryText);
                        entryTextTabIndex = entryTextTabIndex + 1;
                    }
                }
                else
                {   // display statement
                    // Removes the "[" left at the end of a statement piece and splits on
                    // whitespace, giving one label per word. Empty strings from leading, trailing
                    // or repeated spaces are skipped.
                    foreach (var sentence in split.Replace("[", "").Split())
                    {
                        if (!string.IsNullOrEmpty(sentence))
                        {
                            sender.customStack.Children.Add(new HtmlLabel
                            {
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                                Text = WebUtility.HtmlDecode(sentence),
                                HeightRequest = 40,
                                LineBreakMode = LineBreakMode.NoWrap,
                                Margin = new Thickness(0,8,3,0)
                            });
                        }
                    }
                }
            }

            // correctAnswers stays empty in editing mode, so the correct-answer area appears only
            // when reviewing.
            if (string.IsNullOrEmpty(correctAnswers))
            {
                sender.correctAnswerStack.IsVisible = false;
            }
            else
            {
                sender.correctAnswerStack.IsVisible = true;
                sender.correctAnswers.Text = WebUtility.HtmlDecode(correctAnswers);
            }
        }

        /// <summary>
        /// Splits s after each occurrence of each delimiter, keeping the delimiter at the end of
        /// the left piece. Delimiters are applied in order over the whole growing list. Inserting
        /// the remainder at i + 1 lets the same pass cut it again at later occurrences.
        /// </summary>
        public static IEnumerable<string> SplitAndKeep(string s, params string[] delims)
        {
            var results = new List<string> { s };

            foreach (var d in delims)
            {
                for (var i = 0; i < results.Count; i++)
                {
                    var index = results[i].IndexOf(d);

                    // A delimiter that is the last character causes no split, so no empty trailing
                    // piece is produced. An empty s comes back as a single empty string.
                    if (index > -1 && results[i].Length > index + 1)
                    {
                        var left = results[i].Substring(0, index + d.Length);
                        var right = results[i].Substring(index + d.Length);

                        results[i] = left;
                        results.Insert(i + 1, right);
                    }
                }
            }

            return results;
        }
        /// <summary>
        /// Only loads the XAML; customStack and the correct-answer controls are filled when
        /// QuestionText is set.
        /// </summary>
        public FillInTheBlanksView()
        {
            InitializeComponent();

        }
    }
}
