using System;
using System.Collections.Generic;

namespace DorsaVio.Functions
{
    // "Nicht mehr fragen" bis __blendOutDateTime für den Dialog mit __messageText (nur im Speicher)
    public class DialogBlendOut
    {
        public DateTime __blendOutDateTime { get; set; }
        public bool __dialogResult { get; set; }
        public string __messageText { get; set; }
    }

    public class DialogResultExtend
    {
        public System.Windows.Forms.DialogResult __dialogResult { get; set; }
        public List<object> __resultObjects { get; set; }
    }
}
