/*
 * Edits one link record from the arguments passed in VmEditLinkArgs. InitializeInputs fills the
 * inputs from the link, reading its Link and Title language records through the column named after
 * the project's default language. Back_Execute writes the inputs back into that same column and
 * passes the modified TblLink to FinishedPickingAction before navigating back. Cancel_Execute
 * passes null instead. Images come from the MediaPicker view through a callback that updates the
 * link in place. The share commands overwrite the link text with a share URL prefix.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Norrelix.Mvvm.ViewModel;
using Database;
using Database.Enums;
using TALVEVO.TourManagerV3.Enums;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Pairs a display name with a link behavior; ToString returns Name so list controls show the
    /// readable label.
    /// </summary>
    public class LinkBehaviorHelper
    {
        public string Name { get; set; }
        public EnumLinkBehavior Behavior { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
    public class VmEditLinkArgs
    {
        public TblLink TableLink { get; set; }
        /// <summary>
        /// Receives the edited TblLink when the user confirms, or null when the user cancels.
        /// </summary>
        public Action<object> FinishedPickingAction { get; set; }
        public TalvevoDb Db { get; set; }
        public string DefaultProjectLanguage { get; set; }
        public TblProject TblProject { get; set; }
    }
    public class VmEditLink : VmBase
    {

        public VmEditLink(object args)
            : base(string.Empty, args)
        {
            Db = Args.Db;
            LinkBehaviors = new ObservableCollection<LinkBehaviorHelper>();
            LinkBehaviors.Add(new LinkBehaviorHelper() { Name = "Open in new Tab", Behavior = EnumLinkBehavior.NewWindow });
            LinkBehaviors.Add(new LinkBehaviorHelper() { Name = "Open in parent window", Behavior = EnumLinkBehavior.SameWindow });
            // Preselects the entry whose Behavior matches the stored one; stays null when neither
            // of the two entries matches.
            SelectedBehavior = LinkBehaviors.FirstOrDefault(f => f.Behavior == Args.TableLink.LinkBehavior);
            // True only for the sharing link type; every other type leaves it false.
            IsShare = Args.TableLink.LinkType == EnumLinkTypes.Shareing;
        }
        /// <summary>
        /// Hides the base Args with a typed cast, so args of any other type make the getter throw
        /// InvalidCastException.
        /// </summary>
        public new VmEditLinkArgs Args
        {
            get { return (VmEditLinkArgs)base.Args; }
            set { base.Args = value; }
        }
        public ObservableCollection<LinkBehaviorHelper> LinkBehaviors { get; set; }
        private LinkBehaviorHelper _selectedBehaviors;
        public LinkBehaviorHelper SelectedBehavior
        {
            get { return _selectedBehaviors; }
            set
            {
                _selectedBehaviors = value;
                OnPropertyChanged("SelectedBehavior");
            }
        }
        public VmCommand Back { get; private set; }
        public VmCommand Cancel { get; private set; }


        protected Database.TalvevoDb Db;
        private bool _isShare;
        public bool IsShare
        {
            get { return _isShare; }
            set
            {
                _isShare = value;
                OnPropertyChanged("IsShare");
            }
        }

        public VmCommand RemoveImage { get; set; }
        public VmCommand PickImage { get; set; }
        public VmCommand ShareFbStandart { get; set; }
        public VmCommand ShareTwitterStandart { get; set; }
        public VmCommand ShareGooglePlusStandart { get; set; }
        #region bindings

        private string _imageDescription;
        public string ImageDescription
        {
            get { return _imageDescription; }
            set
            {
                _imageDescription = value;
                OnPropertyChanged("ImageDescription");
            }
        }
        public VmInput LinkText { get; set; }
        public VmInput TitleText { get; set; }
        public VmInput GlyphiconText { get; set; }
        public VmInput DescriptionText { get; set; }

        #endregion

        protected override void InitializeCommands()
        {
            // Back and Cancel are async lambdas over the task-returning handlers, so navigation is
            // awaited inside the command.
            this.Cancel = new VmCommand("Cancel", async () => await Cancel_Execute());
            this.Back = new VmCommand("Back", async () => await Back_Execute(), BackCanExecute);
            PickImage = new VmCommand("Image", PickImage_Execute);
            RemoveImage = new VmCommand("Remove", RemoveImage_Execute);
            // Each share command replaces whatever the link text holds with a bare share prefix;
            // the target address still has to be appended by the user.
            ShareFbStandart = new VmCommand("",
                () =>
                {
                    LinkText.Val = "https://www.facebook.com/sharer/sharer.php?u=";
                }
            );
            ShareTwitterStandart = new VmCommand("",
                () =>
                {
                    LinkText.Val = "https://twitter.com/home?status=";
                }
            );
            ShareGooglePlusStandart = new VmCommand("",
               () =>
               {
                   LinkText.Val = "https://plus.google.com/share?url=";
               }
           );
        }



        protected override void InitializeInputs()
        {
            // Every validator returns true, so none of these inputs ever rejects a value.
            this.DescriptionText = new VmInput("Link Description", s => true);
            this.GlyphiconText = new VmInput("Glyphicon", s => true);
            this.TitleText = new VmInput("Title", s => true);
            this.LinkText = new VmInput("Link", s => true);

            this.DescriptionText.Val = Args.TableLink.Name;
            this.GlyphiconText.Val = Args.TableLink.Glyphicon;

            // Builds the property name by upper-casing the first letter of the language code, e.g.
            // "de" becomes "De", and looks that property up on TblLanguage.
            var propLink = typeof(TblLanguage).GetProperty(Args.DefaultProjectLanguage[0].ToString().ToUpper() + Args.DefaultProjectLanguage.Substring(1));
            // The Link and Title fields are read only when their language record exists; otherwise
            // those inputs keep their initial values.
            if (Args.TableLink.Link != null)
                LinkText.Val = (string)propLink.GetValue(Args.TableLink.Link);
            if (Args.TableLink.Title != null)
                TitleText.Val = (string)propLink.GetValue(Args.TableLink.Title);
            if (Args.TableLink.Image != null)
                ImageDescription = Args.TableLink.Image.Description;

        }

        private async Task Back_Execute()
        {
            // Repeats the lookup from InitializeInputs, so the values are written to the same
            // language column they were read from.
            var propLink = typeof(TblLanguage).GetProperty(Args.DefaultProjectLanguage[0].ToString().ToUpper() + Args.DefaultProjectLanguage.Substring(1));


            Args.TableLink.Glyphicon = GlyphiconText.Val;
            // A missing language record is created and tagged with the project; an existing record
            // without a ProjectId is attached to the project too.
            if (Args.TableLink.Link == null)
            {
                Args.TableLink.Link = new TblLanguage { Description = "LINK_LINK", ContentType = EnumLanguageContentType.Link, TblProject = Args.TblProject };
            }
            if (Args.TableLink.Link.ProjectId == null)
            {
                Args.TableLink.Link.TblProject = Args.TblProject;
            }
            // Sets only the current language's column; the other language columns of the record
            // keep their values.
            propLink.SetValue(Args.TableLink.Link, LinkText.Val);

            if (Args.TableLink.Title == null)
            {
                Args.TableLink.Title = new TblLanguage { Description = "LINK_TITLE", ContentType = EnumLanguageContentType.Title, TblProject = Args.TblProject };
            }
            if (Args.TableLink.Title.ProjectId == null)
            {
                Args.TableLink.Title.TblProject = Args.TblProject;
            }
            propLink.SetValue(Args.TableLink.Title, TitleText.Val);
            Args.TableLink.LinkBehavior = SelectedBehavior.Behavior;
            Args.TableLink.Name = DescriptionText.Val;
            // The same TblLink instance from the arguments, now modified in place, goes to the
            // callback before navigation.
            if (this.Args.FinishedPickingAction != null)
                this.Args.FinishedPickingAction(Args.TableLink);
            await this.OnNavigateBack();
        }
        private async Task Cancel_Execute()
        {
            // Null tells the caller nothing was confirmed; image changes from RemoveImage or the
            // picker were already written to TableLink and are not reverted here.
            if (this.Args.FinishedPickingAction != null)
                this.Args.FinishedPickingAction(null);
            await this.OnNavigateBack();
        }
        private bool BackCanExecute()
        {
            return true;
        }

        private void RemoveImage_Execute()
        {
            Args.TableLink.Image = null;
            ImageDescription = string.Empty;
        }

        /// <summary>
        /// async void because VmCommand takes a plain action; the picked image arrives later
        /// through PickBrowserIconImageCallback, not as a return value.
        /// </summary>
        private async void PickImage_Execute()
        {
            var args = new VmMediaPickerArgs
            {
                LimitToContentType = EnumContentTypes.Image,
                FinishedPickingAction = PickBrowserIconImageCallback,
                Db = this.Db
            };
            await this.NavTo("MediaPicker", args);
        }

        private void PickBrowserIconImageCallback(object pickedElement)
        {
            // A null pick means the picker closed without a choice, so the current image and
            // description stay unchanged.
            if (pickedElement == null) return;
            var tmpImage = (TblImage)pickedElement;
            Args.TableLink.Image = tmpImage;
            ImageDescription = Args.TableLink.Image.Description;
        }
    }
}
