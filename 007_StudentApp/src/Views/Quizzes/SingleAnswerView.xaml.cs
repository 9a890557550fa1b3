/*
 * Displays one quiz question with a single typed answer, driven by the bindable QuestionText
 * property. Each new value triggers questionPropertyChanged, which decodes the question text and
 * rebuilds customStack. If the question already has saved answers, it shows them read-only with a
 * right or wrong icon and a correct-answer line. Otherwise it offers an Entry whose edits are
 * written back into the question's QuizQuestionAnswerUpdated list. Any exception during the
 * rebuild is logged rather than thrown.
 */
using StudentApp.Helpers;
using StudentApp.Models;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudentApp.Views.Quizzes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleAnswerView : ContentView
    {
        public SingleAnswerView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Although named like text, the property carries a whole Question; it binds one-way, and
        /// every change runs questionPropertyChanged.
        /// </summary>
        public static BindableProperty QuestionTextProperty = BindableProperty.Create(propertyName: "QuestionText", returnType: typeof(Question), declaringType: typeof(SingleAnswerView), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: questionPropertyChanged);

        public Question QuestionText
        {
            get { return (Question)GetValue(QuestionTextProperty); }
            set
            {
                SetValue(QuestionTextProperty, value);
                OnPropertyChanged("QuestionText");
            }
        }

        //Change Event
        public static void questionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The cast holds because the property is declared only on SingleAnswerView.
            var control = (SingleAnswerView)bindable;
            try
            {
                // A null question skips all work, so the previous question's content stays on
                // screen.
                if (newValue != null)
                {
                    // HTML entities in the stored description, such as &amp;, are decoded to plain
                    // characters before display.
                    control.Question.Text = WebUtility.HtmlDecode((newValue as Question).QuestionDescription);
                    control.customStack.Children.Clear();
                    // Saved answers switch the view into review mode; an empty list means the
                    // question is still open for input.
                    if ((newValue as Question).QuizQuestionAnswer.Count > 0)
                    {
                        control.correctAnswerStack.IsVisible = true;
                        // Marks the answer right only when the first saved answer equals a correct
                        // choice's text exactly, so a difference in case or spacing counts as
                        // wrong.
                        if ((newValue as Question).QuestionChoices.Exists(c => c.isCorrectAnswer && c.ChoiceDescription == (newValue as Question).QuizQuestionAnswer[0].Answer))
                            control.correctAnswerImage.Source = "checkedQuiz";
                        else
                            control.correctAnswerImage.Source = "cancel";

                        control.correctAnswers.Text = (newValue as Question).QuestionChoices[0].ChoiceDescription;
                        // Children are cleared before a new question is shown, so the view holds
                        // only the answer row or text box of the current question.
                        control.customStack.Children.Add(new Label { Text = $"  {(newValue as Question).QuizQuestionAnswer[0].Answer}  ", FontSize = 18, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromHex("#E7EAF2"), VerticalTextAlignment = TextAlignment.Center, HeightRequest = 40, TextColor = Color.FromHex("#575E66") });
                    }
                    else
                    {
                        control.correctAnswerStack.IsVisible = false;
                        // The entry is prefilled from QuizQuestionAnswerUpdated[0], so that list
                        // needs at least one item or the lookup throws.
                        var entry = new Entry
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            FontSize = 18,
                            BackgroundColor = Color.FromHex("#E7EAF2"),
                            HeightRequest = 44,
                            WidthRequest=250,
                            Text = (newValue as Question).QuizQuestionAnswerUpdated[0].Answer
                        };
                        // The handler captures this Question, so every keystroke updates the first
                        // item of its QuizQuestionAnswerUpdated list in place.
                        entry.TextChanged += (sender, e) =>
                        {
                            (newValue as Question).QuizQuestionAnswerUpdated[0].Answer = e.NewTextValue;
                        };
                        control.customStack.Children.Add(entry);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way leaves customStack as far as it was built, for example
                // cleared but empty.
                LoggerHelper.LogException(ex);
            }
        }
    }
}
