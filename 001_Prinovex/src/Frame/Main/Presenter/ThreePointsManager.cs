namespace Prinovex.Frame.Main.Presenter
{
    /// <summary>
    /// Holds two sets of three point windows; which set is shown depends only on ThreePointsStep.
    /// </summary>
    static class  ThreePointsManager
    {
        /// <summary>
        /// 3点処理可能窓の取得
        /// </summary>
        public static Support.ThreePoint.Presenter.CreatePointPresenter[] EnabledPoints
        {
            get
            {
                // At the start step PrevPoints are the active windows; at every other step
                // PostPoints are.
                if (ThreePointsStep == ThreePointsSteps.Prev)
                {
                    return PrevPoints;
                }
                return PostPoints;
            }
        }

        /// <summary>
        ///  3点処理不可能窓の取得
        /// </summary>
        public static Support.ThreePoint.Presenter.CreatePointPresenter[] UnabledPoints
        {
            get
            {
                // Always the opposite array of EnabledPoints, so one set is shown while the other
                // is hidden.
                if (ThreePointsStep != ThreePointsSteps.Prev)
                {
                    return PrevPoints;
                }
                return PostPoints;
            }
        }

        //for 3points
        public static ThreePointsSteps ThreePointsStep { get; set; }
        static Support.ThreePoint.Presenter.CreatePointPresenter[] PrevPoints = new Support.ThreePoint.Presenter.CreatePointPresenter[3];
        static Support.ThreePoint.Presenter.CreatePointPresenter[] PostPoints = new Support.ThreePoint.Presenter.CreatePointPresenter[3];

        /// <summary>
        /// ステップに合わせて窓を可視化する
        /// </summary>
        /// <param name="ThreePointsStep"></param>
        public static void setVisibility(ThreePointsSteps ThreePointsStep)
        {
            // Only the first slot of the active set is checked, so the windows are skipped until
            // that slot has been filled. The inactive set may still be empty (Post before its
            // first visit), and its empty slots are passed over.
            if (EnabledPoints[0] == null)
            {
                return;
            }
            foreach (var point in EnabledPoints)
            {
                point.show();
            }
            foreach (var point in UnabledPoints)
            {
                point?.hide();
            }
        }
    }
}
