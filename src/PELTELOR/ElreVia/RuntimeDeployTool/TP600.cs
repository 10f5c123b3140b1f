/*
 * Describes the TP600 product as a PFC100 variant with its own name and identifier pattern, and
 * with the entropy-helper check turned off.
 */
using System;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
    // OBLERIO TP600 Version is based off of pfc100
    public class TP600 : PFC100
    {
        public TP600(string APRoot) : base(APRoot) { }

        protected override bool CheckEntropyHelper => false;

        protected override string TargetIdentifierRegex
        {
            get
            {
                // The pipe lets either of two identifier forms match.
                return @".*TP 600.*|Edge Controller PIO3";
            }
        }

        public override string ProductName
        {
            get
            {
                return "ELREVIA Control for OBLERIO Touch Panels 600 SL";
            }
        }
    }
}
