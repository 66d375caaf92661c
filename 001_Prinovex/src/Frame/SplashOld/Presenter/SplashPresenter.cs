/*
 * Connects SplashView and SplashViewModel through PresenterBase. Instances come only from the
 * static create, because the constructor is private. close shuts the view and then runs cleanUp.
 */
using Core.Presenter;
using Prinovex.Frame.SplashOld.View;
using Prinovex.Frame.SplashOld.ViewModel;
using System;

namespace Prinovex.Frame.SplashOld.Presenter
{
    public class SplashPresenter : PresenterBase<SplashView, SplashViewModel>
    {
        public override void initialize()
        {
            base.initialize();
        }

        public override void cleanUp()
        {
            base.cleanUp();
        }

        public Action<bool> FinishPrepare { get; set; }

        public void close()
        {
            this.View.Close();

            cleanUp();
        }

        public static SplashPresenter create(out SplashView v)
        {
            // The helper creates the view, the view model and the presenter together and hands the
            // view back through the out parameter. Both optional arguments are passed as null.
            return global::Core.Helper.CreatePresenterHelper.create<SplashView, SplashViewModel, SplashPresenter>(out v, null, null);
        }

        private SplashPresenter(SplashView v, SplashViewModel vm) : base(v, vm)
        {

        }
    }
}
