/*
 * An attribute that carries one LinkedListBaseController, set through its constructor and held in
 * a settable Testing property.
 */
using System;
using SeltaRio.Controllers.Base;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public sealed class AttributeTest : Attribute
    {
        #region Properties
        public LinkedListBaseController Testing { get; set; }
        #endregion

        #region Constructor
        public AttributeTest(LinkedListBaseController testing)
        {
            Testing = testing;
        }
        #endregion
    }
}
