/*
 * Builds dropdown data and applies one submitted property change to the JSON configuration.
 * GetTargetObjects turns the groups from ScomObjects.GetGroupsSQL into SelectListItems, and
 * GetCustomFields returns a fixed list of alert fields. A caller reads the configuration with
 * GetRootJson and passes it, with the form data, to DoWork. DoWork changes the configuration in
 * place and returns it, and the caller saves it with WriteRootJson. Both file methods use the path
 * in the ConfigurationFilePath app setting.
 */
using AlertUpdate.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using System.Web.Mvc;

namespace AlertUpdate.Models
{
    /// <summary>
    /// Form model for adding or changing one property on an alert source. SelectedID picks the
    /// source, and propNumber together with propAction choose how DoWork applies the change.
    /// </summary>
    public class FixedAlertSource
    {

        public string SelectedID { get; set; }
        public string workflowType { get; set; }
        public string Name { get; set; }
        [DisplayName("Group")]
        public string GroupIdFilter { get; set; }
        [DisplayName("Field Value")]
        public string NewValue { get; set; }
        /// <summary>
        /// The index into the source's property list, held as text. DoWork reads it only when
        /// propAction is "Edit".
        /// </summary>
        public string propNumber { get; set; }
        /// <summary>
        /// The value "Edit" makes DoWork overwrite the property at propNumber. Any other value,
        /// including null, makes it update a matching property or append a new one.
        /// </summary>
        public string propAction { get; set; }
        public string UserName { get; set; }
        public List<ScomObjects> scomObjects { get; set; }
        public List<SelectListItem> TargetObjectsList { get; set; }
        public List<SelectListItem> CustomFieldsList { get; set; }

        /// <summary>
        /// Runs a database query on every call. Each item's Text is the group display name and its
        /// Value is the group id as text, in the order the query returns them (by display name).
        /// </summary>
        public static List<SelectListItem> GetTargetObjects()
        {
            List<ScomObjects> groups = ScomObjects.GetGroupsSQL();
            List<SelectListItem> items = new List<SelectListItem>();

            foreach (ScomObjects group in groups)
            {
                items.Add(new SelectListItem
                {
                    Text = group.objname,
                    Value = group.objguid
                });
            }
            return items;
        }

        public static List<SelectListItem> GetCustomFields()
        {
            List<SelectListItem> items = new List<SelectListItem>()
            {
                new SelectListItem()
                    {
                    // Only this first item is marked Selected. Each Value is the identifier string
                    // that travels with the form, while Text is what the user sees.
                    Text = "Custom Field 1",
                    Value = "CustomField1",
                    Selected = true
                    },

                new SelectListItem()
                    {
                    Text = "Custom Field 2",
                    Value = "CustomField2"
                    },

                new SelectListItem()
                    {
                    Text = "Custom Field 3",
                    Value = "CustomField3"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 4",
                    Value = "CustomField4"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 5",
                    Value = "CustomField5"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 6",
                    Value = "CustomField6"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 7",
                    Value = "CustomField7"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 8",
                    Value = "CustomField8"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 9",
                    Value = "CustomField9"
                    },

                    new SelectListItem()
                    {
                    Text = "Custom Field 10",
                    Value = "CustomField10"
                    },

                    new SelectListItem()
                    {
                    Text = "Owner",
                    Value = "Owner"
                    },

                    new SelectListItem()
                    {
                    Text = "Resolution State",
                    Value = "ResolutionState"
                    },

                    new SelectListItem()
                    {
                    Text = "Ticket Id",
                    Value = "TicketId"
                    }

            };

            return items;
        }

        
        /// <summary>
        /// Changes jsonOutput in place and returns the same object. It assumes that
        /// ConnectorConfig, AlertSources and the AlertSource list are all non-null; a null list
        /// makes the LINQ query throw ArgumentNullException.
        /// </summary>
        public static RootObject DoWork(FixedAlertSource fixedAlertSource, RootObject jsonOutput)
        {
            // Used only when the source is new, where it becomes that source's whole property
            // list.
            List<Property> newProperty = new List<Property>();

            // A count of zero means no source has this id yet, so a new source is appended with
            // one property and the given type and user name.
            if ((from p in jsonOutput.ConnectorConfig.AlertSources.AlertSource where p.Id == fixedAlertSource.SelectedID select p).Count() == 0)
            {
                AlertSource addAlertSource = new AlertSource();
                addAlertSource.Id = fixedAlertSource.SelectedID;
                addAlertSource.Type = fixedAlertSource.workflowType;
                addAlertSource.UserName = fixedAlertSource.UserName;

                Property addProp = new Property();
                addProp.Name = fixedAlertSource.Name;
                addProp.GroupIdFilter = fixedAlertSource.GroupIdFilter;
                addProp.NewValue = fixedAlertSource.NewValue;

                newProperty.Add(addProp);
                PropertiesToModify props = new PropertiesToModify() { Property = newProperty };

                addAlertSource.PropertiesToModify = props;
                jsonOutput.ConnectorConfig.AlertSources.AlertSource.Add(addAlertSource);

            }
            else
            {
                // Every source whose Id matches is updated, so duplicate ids in the file each
                // receive the same change.
                foreach (var alertsource in jsonOutput.ConnectorConfig.AlertSources.AlertSource)
                {
                    if (alertsource.Id == fixedAlertSource.SelectedID)
                    {
                        if (fixedAlertSource.propAction == "Edit")
                        {
                            // On the edit path, propNumber is converted to Int16 and used as the
                            // list index. For example, "2" overwrites the third property, and null
                            // gives index 0. A non-numeric value throws FormatException, and an
                            // index past the end throws ArgumentOutOfRangeException.
                            var tempProp = alertsource.PropertiesToModify.Property[Convert.ToInt16(fixedAlertSource.propNumber)];
                            tempProp.Name = fixedAlertSource.Name;
                            tempProp.GroupIdFilter = fixedAlertSource.GroupIdFilter;
                            tempProp.NewValue = fixedAlertSource.NewValue;
                        }
                        else
                        {
                            // On the non-edit path, a property with the same GroupIdFilter and
                            // Name counts as the same setting, so submitting it again changes its
                            // NewValue instead of adding a duplicate.
                            bool editProp = false;
                            // Only a placeholder: it is replaced when a match is found and is
                            // never added to the list.
                            Property editedProp = new Property();

                            foreach (var prop in alertsource.PropertiesToModify.Property)
                            {
                                if (prop.GroupIdFilter == fixedAlertSource.GroupIdFilter && prop.Name == fixedAlertSource.Name)
                                {
                                    editProp = true;
                                    editedProp = prop;
                                    // Only the first matching property is updated.
                                    break;
                                }
                            }

                            if (editProp)
                            {
                                // Name and GroupIdFilter already equal the submitted values here,
                                // so only NewValue actually changes.
                                editedProp.Name = fixedAlertSource.Name;
                                editedProp.GroupIdFilter = fixedAlertSource.GroupIdFilter;
                                editedProp.NewValue = fixedAlertSource.NewValue;
                            }

                            else
                            {
                                Property addProp = new Property();
                                addProp.Name = fixedAlertSource.Name;
                                addProp.GroupIdFilter = fixedAlertSource.GroupIdFilter;
                                addProp.NewValue = fixedAlertSource.NewValue;

                                // Assumes the matched source already has a PropertiesToModify with
                                // a non-null list.
                                alertsource.PropertiesToModify.Property.Add(addProp);
                            }
                        }
                        // The user name is overwritten on both the edit and non-edit paths, for
                        // each matching source.
                        alertsource.UserName = fixedAlertSource.UserName;

                    }
                }
            }

            return jsonOutput;
        }


        /// <summary>
        /// Reads the whole file on every call; a missing file or invalid JSON throws from
        /// ReadAllText or DeserializeObject. string.Format with no arguments returns the path
        /// unchanged as long as it contains no braces.
        /// </summary>
        public static RootObject GetRootJson()
        {
            string ConfigFile = WebConfigurationManager.AppSettings["ConfigurationFilePath"];
            return JsonConvert.DeserializeObject<RootObject>(System.IO.File.ReadAllText(string.Format(CultureInfo.InvariantCulture, ConfigFile)));
        }

        public static void WriteRootJson(RootObject jsonOutput)
        {
            string ConfigFile = WebConfigurationManager.AppSettings["ConfigurationFilePath"];
            // Indented JSON replaces the whole file. JsonIgnore members such as selectedID and
            // Resolutions are left out, so they never reach the disk.
            string output = JsonConvert.SerializeObject(jsonOutput, Formatting.Indented);
            File.WriteAllText(ConfigFile, output);
        }


    }
}
