using Prinovex.Core.Command;
using Core.ViewModel;
using SydeNex;
using System;
using System.Reflection;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Version.ViewModel
{
    public class VersionViewModel : ViewModelBase
    {
        private string _ver = "";
        private string _copyright = "";

        public VersionViewModel()
        {
            try
            {
                System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
                _ver = String.Format("Ver. {0}.{1}.{2}.{3}",
                    version.Major,
                    version.Minor,
                    version.Build,
                    version.Revision
                    );
                _copyright = "©Prinovex.com";
            }
            catch (Exception e)
            {
                Log.write(e);
            }
        }

        public override void CleanUp()
        {
            // Drops the command the presenter assigned before the base cleanup runs.
            RunOKCommand = null;

            base.CleanUp();
        }

        public ICommand RunOKCommand { get; set; }
        public string Ver
        {
            get
            {
                return _ver;
            }
            set
            {
                if (_ver == value)
                    return;
                _ver = value;
                RaisePropertyChanged("Ver");
            }
        }
        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright == value)
                    return;
                _copyright = value;
                RaisePropertyChanged("Copyright");
            }
        }

    }
}
