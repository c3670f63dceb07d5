/*
 * View model for editing one property of an alert source. Its Edit-prefixed fields mirror those of
 * FixedAlertSource, and its DisplayName attributes set the labels that MVC label helpers show for
 * those fields.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.ComponentModel;

namespace AlertUpdate.Models
{
    public class EditAlertSource
    {
        public string EditSelectedID { get; set; }
        [DisplayName("Name")]
        public string EditName { get; set; }
        public string EditUserName { get; set; }
        public string EditpropNumber { get; set; }
        [DisplayName("Field Value")]
        public string EditNewValue { get; set; }
        public string EditworkflowType { get; set; }
        public string EditPropName { get; set; }

        [DisplayName("Group")]
        public string EditGroupIdFilter { get; set; }
        /// <summary>
        /// Lists of SelectListItem in the same shape as the ones FixedAlertSource builds for groups
        /// and fields.
        /// </summary>
        public List<SelectListItem> EditTargetObjectsList { get; set; }
        public List<SelectListItem> EditCustomFieldsList { get; set; }

        public Resolution Resolution { get; set; }
    }
}
