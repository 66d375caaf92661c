/*
 * Keeps the selected scaling type, the all-pages flag and the auto-scaling status in one shared,
 * replaceable instance.
 */
namespace Prinovex.Model.Manager
{
    class ScalingInfoManager
    {
        public static ScalingInfoManager Instance { get; set; } = new ScalingInfoManager();

        public ScalingType SelectedType { get; set; }
        public bool isAllPage { get; set; }

        public AutoScalingStatus AutoScalingStatus { get; set; }
    }
}
