/*
 * Steps are numbered one to three, so the default value zero matches no member.
 */
namespace Prinovex.Model.Types
{
    public enum ThreePointProgressStepType
    {
        Step1 = 1,
        
        Step2 = 2,

        Step3 = 3
    }
}
