/*
 * Base for the app's view models: it implements INotifyPropertyChanged through one SetProperty
 * helper that subclasses call from their setters. It also supplies two commands that pop the
 * current page off the main page's navigation stack or its modal stack. Title and IsBusy are
 * shared bindable properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using StudentApp.Resources;
using StudentApp.Views;

namespace StudentApp.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public ICommand BackCommandPopAsync { get; set; }
        public ICommand BackCommandPopModalAsync { get; set; }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under
        /// EqualityComparer&lt;T&gt;.Default. Otherwise it stores the value, runs onChanged, then
        /// raises PropertyChanged, so the callback sees the new value before listeners are told.
        /// CallerMemberName fills propertyName with the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }


        public BaseViewModel()
        {
            BackCommandPopAsync = new Command(BackActionPopAsync);
            BackCommandPopModalAsync = new Command(BackActionPopModalAsync);

        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            try
            {
                // Copying the delegate first means a handler removed between the null check and
                // the call cannot cause a null invocation. An exception from a handler is
                // swallowed, so a listener's failure does not propagate out of a setter.
                var changed = PropertyChanged;
                if (changed == null)
                    return;

                changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// The navigation task is not awaited, so the command returns before the pop finishes; the
        /// same holds for the modal pop below.
        /// </summary>
        public void BackActionPopAsync()
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        public void BackActionPopModalAsync()
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

    }
}
