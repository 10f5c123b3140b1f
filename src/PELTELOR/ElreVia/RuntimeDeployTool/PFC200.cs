/*
 * Describes the PFC200 product as a PFC100 variant that changes only the product name and the
 * pattern used to recognise the device's identifier.
 */
namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    // PFC200 = OBLERIO 750-82x
    public class PFC200 : PFC100
    {
        public PFC200(string APRoot) : base(APRoot) { }

        protected override string TargetIdentifierRegex
        {
            get
            {
                return @".* 750-82.*";
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for PFC200 SL";
            }
        }
    }
}
