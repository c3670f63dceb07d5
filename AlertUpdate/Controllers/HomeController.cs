/*
 * Lets a user browse rules and monitors read from the database and edit the per-workflow property
 * overrides kept in a JSON configuration file. The path of that file comes from the
 * ConfigurationFilePath app setting. Index and SelectedWorkflows first check the Quarovel object
 * that must already sit in session under CheckStatus, then list workflows from
 * Workflow.GetWorkflowsSQL. The partial actions render fragments for showing, creating and editing
 * overrides. The POST actions load the whole JSON root, change it in memory, and write the whole
 * root back with FixedAlertSource.WriteRootJson. Each action that catches an error logs it to the
 * event log with id 11 and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlertUpdate.Models;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;

namespace AlertUpdate.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            // Precondition: Session["CheckStatus"] must hold a Quarovel. If it is absent or of
            // another type, the as-cast gives null and reading LicenseValid throws.
            if ((Session["CheckStatus"] as Quarovel).LicenseValid)
            {
                List<Workflow> workflows = Workflow.GetWorkflowsSQL();
                return View(workflows);
            }
            else
            {
                return View("LicenseExpired");
            }
        }


        [HttpPost]
        public PartialViewResult GetSelectedWorkflows(string id, string workflowType)
        {
            try
            {
                // An empty id means nothing is selected, and the GetNoWorkflows fragment is shown
                // instead.
                if (id != "")
                {
                    string filename = WebConfigurationManager.AppSettings["ConfigurationFilePath"];
                    var myJsonString = System.IO.File.ReadAllText(string.Format(CultureInfo.InvariantCulture, filename));
                    RootObject deserializeJSON = JsonConvert.DeserializeObject<RootObject>(myJsonString);
                    // selectedID and workflowType are set on the model only for the view. This
                    // action never writes the file back.
                    deserializeJSON.selectedID = id;
                    deserializeJSON.workflowType = workflowType;
                    // A comma means several workflow ids were selected, such as "a,b". That view
                    // gets the raw configuration without resolution states or group names.
                    if (id.Contains(","))
                    {
                        return PartialView("GetMultiSelectedWorkflows", deserializeJSON);
                    }
                    else
                    {
                        // With a single selection, the view also needs the resolution-state
                        // choices and readable group names for each override.
                        deserializeJSON.Resolutions = Resolution.GetResolutionStateSQL();
                        List<ScomObjects> scomgroups = ScomObjects.GetGroupsSQL();
                        foreach (AlertUpdate.Models.AlertSource x in deserializeJSON.ConnectorConfig.AlertSources.AlertSource)
                        {
                            foreach (AlertUpdate.Models.Property props in x.PropertiesToModify.Property)
                            {
                                // Each override's GroupIdFilter is matched exactly against a
                                // group's objguid. On a match, that group's objname fills
                                // GroupName for display; otherwise GroupName keeps whatever the
                                // JSON held.
                                ScomObjects updatename = scomgroups.Find(t => t.objguid == props.GroupIdFilter);
                                if (updatename != null)
                                {
                                    props.GroupName = updatename.objname;
                                }
                            }
                        }
                        return PartialView("GetSelectedWorkflows", deserializeJSON);
                    }
                }
                else
                {
                    return PartialView("GetNoWorkflows");
                }
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Getting Selected Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }
        }

        /// <summary>
        /// Renders the resolution-state fragment for a form. Status and FormType are passed through
        /// to the partial unchanged.
        /// </summary>
        public PartialViewResult GetResolutionStates(String status, string formType)
        {
            Resolution model = new Resolution();
            model.Status = status;
            model.FormType = formType;
            // Only the exact string "Yes" loads the list from SQL. Any other status, including
            // null, leaves Values unset.
            if (status == "Yes")
            {
                // Each list item takes ResolutionState as its value and ResolutionStateName as its
                // shown text.
                model.Values = new SelectList(Resolution.GetResolutionStateSQL(), "ResolutionState", "ResolutionStateName");
            }
            return PartialView("_PartialResolution", model);
        }

        /// <summary>
        /// Shows the Index view limited to workflows that already have an entry in the JSON
        /// configuration.
        /// </summary>
        public ActionResult SelectedWorkflows()
        {
            if ((Session["CheckStatus"] as Quarovel).LicenseValid)
            {
                List<Workflow> workflows = Workflow.GetWorkflowsSQL();
                List<Workflow> select = new List<Workflow>();
                string filename = WebConfigurationManager.AppSettings["ConfigurationFilePath"];
                var myJsonString = System.IO.File.ReadAllText(string.Format(CultureInfo.InvariantCulture, filename));
                RootObject deserializeJSON = JsonConvert.DeserializeObject<RootObject>(myJsonString);
                // The outer loop runs over the configuration, so the result follows file order.
                // Each AlertSource adds every workflow whose iD equals its Id, so an Id listed
                // twice in the file shows its workflow twice.
                foreach (Models.AlertSource aslist in deserializeJSON.ConnectorConfig.AlertSources.AlertSource)
                {
                    foreach (Workflow source in workflows)
                    {
                        if (source.iD == aslist.Id)
                        {
                            select.Add(source);
                        }
                    }
                }
                return View("Index", select);
            }
            else
            {
                return View("LicenseExpired");
            }
        }

        /// <summary>
        /// Removes one override, chosen by its zero-based index propNumber, from the AlertSource
        /// whose Id equals id. When that override is the only one left, the whole AlertSource is
        /// removed instead, so no source keeps an empty list.
        /// </summary>
        [HttpPost]
        public ActionResult PartialDelete(string id, string propNumber)
        {
            try
            {
                FixedAlertSource deleteInfo = new FixedAlertSource();
                deleteInfo.SelectedID = id;
                deleteInfo.propNumber = propNumber;
                RootObject deserializeJSON = FixedAlertSource.GetRootJson();
                foreach (AlertUpdate.Models.AlertSource resources in deserializeJSON.ConnectorConfig.AlertSources.AlertSource)
                {
                    if (resources.Id == deleteInfo.SelectedID)
                    {
                        if (resources.PropertiesToModify.Property.Count == 1)
                        {
                            // The list being enumerated is changed only right before the break.
                            // Going on with the foreach after Remove would throw.
                            deserializeJSON.ConnectorConfig.AlertSources.AlertSource.Remove(resources);
                            FixedAlertSource.WriteRootJson(deserializeJSON);
                            break;
                        }
                        else
                        {
                            // Convert.ToInt32 throws on a non-numeric propNumber, and RemoveAt
                            // throws when the index is out of range; both reach the catch. There
                            // is no break here, so any later source with the same Id also loses
                            // the entry at that index.
                            resources.PropertiesToModify.Property.RemoveAt(Convert.ToInt32(propNumber));
                            FixedAlertSource.WriteRootJson(deserializeJSON);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Deleting Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }

            // Redirects after the POST, so a browser refresh does not repeat the delete.
            return RedirectToAction("Index", "Home");
        }

        [HttpPost]
        public PartialViewResult PartialCreate(string id, string workflowType)
        {
            try
            {
                // Fills the create form's dropdowns of target objects and custom fields. It
                // carries the selected id and workflowType through for the later ActionCreate
                // post.
                FixedAlertSource createInfo = new FixedAlertSource();
                createInfo.SelectedID = id;
                createInfo.workflowType = workflowType;
                createInfo.TargetObjectsList = FixedAlertSource.GetTargetObjects();
                createInfo.CustomFieldsList = FixedAlertSource.GetCustomFields();
                return PartialView("_PartialCreate", createInfo);
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Deleting Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the same override (NameValue, GroupValue, NewValue) to every selected workflow. id
        /// and workflowType are parallel comma lists: for id "a,b" and workflowType "Rule,Monitor",
        /// a gets Rule and b gets Monitor. workflowType needs at least as many entries as id, or
        /// workflowTypes[i] throws.
        /// </summary>
        [HttpPost]
        public ActionResult ActionCreate(string id, string NameValue, string GroupValue, string NewValue, string workflowType)
        {
            try
            {
                RootObject deserializeJSON = FixedAlertSource.GetRootJson();
                string[] workflowTypes = workflowType.Split(',');
                string[] IdArray = id.Split(',');
                for (int i = 0; i < IdArray.Length; i++)
                {
                    FixedAlertSource createInfo = new FixedAlertSource();
                    createInfo.NewValue = NewValue;
                    createInfo.GroupIdFilter = GroupValue;
                    createInfo.Name = NameValue;
                    createInfo.SelectedID = IdArray[i];
                    createInfo.workflowType = workflowTypes[i];
                    if (SiteGlobal.SCOMAuth)
                    {
                        // When SCOMAuth is on, the request's identity is cast to WindowsIdentity
                        // and impersonated while its name is read. Undo then restores the process
                        // identity. When it is off, UserName is left empty.
                        WindowsImpersonationContext ctx = ((WindowsIdentity)User.Identity).Impersonate();
                        createInfo.UserName = User.Identity.Name;
                        ctx.Undo();
                    }
                    else
                    {
                        createInfo.UserName = "";
                    }
                    // Each DoWork call gets the root returned by the previous pass, so all
                    // additions build up in memory. The file is written once after the loop, and
                    // an exception midway skips that write.
                    deserializeJSON = FixedAlertSource.DoWork(createInfo, deserializeJSON);

                }
                FixedAlertSource.WriteRootJson(deserializeJSON);
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Creating New Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }
            return RedirectToAction("Index", "Home");
        }

        [HttpGet]
        public PartialViewResult PartialEdit(string id, string propNumber)
        {
            try
            {
                EditAlertSource editInfo = new EditAlertSource();
                editInfo.EditSelectedID = id;
                editInfo.EditpropNumber = propNumber;
                editInfo.EditTargetObjectsList = FixedAlertSource.GetTargetObjects();
                editInfo.EditCustomFieldsList = FixedAlertSource.GetCustomFields();
                RootObject deserializeJSON = FixedAlertSource.GetRootJson();
                foreach (AlertUpdate.Models.AlertSource resources in deserializeJSON.ConnectorConfig.AlertSources.AlertSource)
                {
                    if (resources.Id == editInfo.EditSelectedID)
                    {
                        // A bad propNumber throws here and goes to the catch. An id with no
                        // matching source leaves the edit fields unset rather than failing.
                        Property EditProp = resources.PropertiesToModify.Property[Convert.ToInt32(propNumber)];
                        foreach (SelectListItem item in editInfo.EditTargetObjectsList)
                        {
                            if (item.Value == EditProp.GroupIdFilter)
                            {
                                item.Selected = true;
                            }
                        }
                        foreach (SelectListItem item in editInfo.EditCustomFieldsList)
                        {
                            if (item.Value == EditProp.Name)
                            {
                                item.Selected = true;
                                // EditPropName is set only when the override's Name matches a
                                // custom-field item.
                                editInfo.EditPropName = item.Value;

                            }
                        }
                        editInfo.EditNewValue = EditProp.NewValue;
                    }
                }
                Resolution resolution = new Resolution();
                resolution.Values = new SelectList(Resolution.GetResolutionStateSQL(), "ResolutionState", "ResolutionStateName");
                // A resolution state is marked selected only when its value string equals
                // EditPropName.
                foreach (SelectListItem item in resolution.Values)
                {
                    if (item.Value == editInfo.EditPropName)
                    {
                        item.Selected = true;
                    }
                }
                editInfo.Resolution = resolution;
                return PartialView("_PartialEdit", editInfo);
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Creating New Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }

        }


        [HttpPost]
        public ActionResult PartialEdit(string id, string NameValue, string GroupValue, string NewValue, string workflowType, string propNumber)
        {
            try
            {
                RootObject deserializeJSON = FixedAlertSource.GetRootJson();
                FixedAlertSource editInfo = new FixedAlertSource();
                editInfo.NewValue = NewValue;
                editInfo.GroupIdFilter = GroupValue;
                editInfo.Name = NameValue;
                editInfo.SelectedID = id;
                editInfo.workflowType = workflowType;
                editInfo.propAction = "Edit";
                editInfo.propNumber = propNumber;
                if (SiteGlobal.SCOMAuth)
                {
                    WindowsImpersonationContext ctx = ((WindowsIdentity)User.Identity).Impersonate();
                    editInfo.UserName = User.Identity.Name;
                    ctx.Undo();
                }
                else
                {
                    editInfo.UserName = "";
                }
                deserializeJSON = FixedAlertSource.DoWork(editInfo, deserializeJSON);
                // The edited root is written in one go, after DoWork returns.
                FixedAlertSource.WriteRootJson(deserializeJSON);
            }
            catch (Exception ex)
            {
                Common.LogEvent("Error Editing Workflow " + " " + ex.Message, EventLogEntryType.Error, 11);
                throw ex;
            }

            return RedirectToAction("Index", "Home");
        }

    }
}
