/*
 * Builds the rule list for display by reading non-internal beacon rules with their action names
 * and target sites, then parsing each rule's stored XML for schedule, beacon filter and IP ranges.
 * Per-step execution results are fetched afterwards in one batched query and attached to each
 * rule. Save, delete and load-for-edit go through the injected persistence strategy, while status
 * changes, name checks and execution-detail queries use the session directly. SetupRuleModel fills
 * the option lists of an edit model. A status key of 0 stands for Include true ("Enabled") and 1
 * for Include false ("Disabled") in GetRulesList, UpdateRuleStatus and SetupRuleModel alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using Welrotec.Beacon.Data.Scheduling;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Rules
{

    public class RulesService : LogicServiceBase<IRulesService>, IRulesService
    {
        /// <summary>
        /// Set once in the constructor and used for SaveRule, DeleteRule and GetRuleForEdit.
        /// </summary>
        private BeaconRulePersistenceStrategy m_persistence;

        public RulesService(IComplianceDatabaseLayer databaseLayer, BeaconRulePersistenceStrategy persistence)
            : base(databaseLayer)
        {
            // Checks the strategy before it is stored, since the save, delete and load methods
            // call it without their own null check.
            Ensure.ArgumentNotNull("persistence", persistence);

            m_persistence = persistence;
        }

        public IEnumerable<RulesListModel> GetRulesList()
        {
            // ToArray is forced, because there are multiple enumerations over the result and
            // DB roundtrip must not be performed multiple times
            var beaconRuleActions = Session.Query<BeaconRuleActionI18N>()
                .Select(x => new {x.Name, x.BeaconRuleActionID}).ToArray();

            // Each rule-to-target mapping is joined to its target's name and read once, so the
            // per-rule site lookup further down filters this array in memory.
            var beaconRuleTargets = Session.Query<BeaconRuleBeaconTargetMapping>().Join(
                        Session.Query<BeaconTarget>(),
                        x => x.BeaconTargetID,
                        x => x.BeaconTargetID,
                        (x, y) => new {x, y}).
                        Select(t => new {t.y.Name, t.y.BeaconTargetID, t.x.BeaconRuleID}).ToArray();

            // ToArray runs the rule query first, so the statement-bodied Select, which parses XML,
            // works over in-memory rows. Rules come out sorted by RuleName.
            var ruleList = Session.Query<TasksAndRulesModel>().Where(r => !r.Internal).OrderBy(r => r.RuleName).ToArray().
                Select(r =>
                {
                    // First throws if no action row has this rule's BeaconRuleActionID, so every
                    // listed rule needs a matching action name.
                    var action = beaconRuleActions.Where(x => x.BeaconRuleActionID == r.BeaconRuleActionID).
                        Select(x => x.Name).First();
                    var model = new RulesListModel();
                    model.Initialize();
                    // A new serializer is built for each rule. When BeaconScheduleData is empty,
                    // ScheduleDetails keeps whatever Initialize gave it.
                    var serializer = new XmlSerializer(typeof (Schedule));
                    if (!string.IsNullOrEmpty(r.BeaconScheduleData))
                    {
                        var input = new StringReader(r.BeaconScheduleData);
                        // The "as" cast yields null instead of throwing when the XML deserializes
                        // to another type, and mapping is then skipped.
                        var scheduleBeaconObj = serializer.Deserialize(input) as Schedule;
                        if (scheduleBeaconObj != null)
                        {
                            MapBeaconScheduleToModelSchedule(scheduleBeaconObj, model.ScheduleDetails);
                        }
                    }
                    model.RuleID = r.BeaconRuleID;
                    model.RuleName = r.RuleName;
                    model.Action = action;
                    // Include true maps to key 0 and false to key 1, matching the
                    // "Enabled"/"Disabled" labels in SetupRuleModel.
                    model.StatusVal.Key = r.Include ? 0 : 1;
                    model.BeaconRuleActionID = r.BeaconRuleActionID;
                    model.TaskExecutionStatusID = r.TaskExecutionStatusID;
                    model.TaskName = r.TaskName;
                    model.EventTypeStatusID = r.EventTypeStatusID;
                    model.EventTypeStatusName = r.EventTypeStatusName;
                    model.LastRunDateStarted = r.LastRunDateStarted;
                    model.LastRunDiscoveredDevices = r.LastRunDiscoveredDevices;
                    model.LastRunEventTypeStatusID = r.LastRunEventTypeStatusID;
                    model.LastRunEventTypeStatusName = r.LastRunEventTypeStatusName;
                    model.LastRunFailedDevices = r.LastRunFailedDevices;
                    model.FailedDevices = r.FailedDevices;
                    model.LastRunInventoredDevices = r.LastRunInventoredDevices;
                    model.LastRunSkippedDevices = r.LastRunSkippedDevices;
                    model.LastRunTaskExecutionStatusID = r.LastRunTaskExecutionStatusID;
                    model.LastRunTaskName = r.LastRunTaskName;
                    model.UsedBeacons = r.UsedBeacons;
                    model.TotalBeacons = r.TotalBeacons;
                    model.IsLogFileAvailable = r.IsLogFileAvailable;

                    if (r.IsAdoptionDataAvailable)
                    {
                        // Only when adoption data is flagged does the rule get a single results
                        // row, always with RowID 1. Otherwise the property stays as Initialize set
                        // it.
                        model.CurrentRunAdoptionResults = new List<RuleAdoptionResultsModel>()
                        {
                            new RuleAdoptionResultsModel()
                            {
                                RowID = 1,
                                AdoptionDevicesAdopted = r.AdoptionDevicesAdopted,
                                AdoptionDevicesAlreadyAdopted = r.AdoptionDevicesAlreadyAdopted,
                                AdoptionDevicesSkipped = r.AdoptionDevicesSkipped,
                                AdoptionDevicesTargeted = r.AdoptionDevicesTargeted,
                                AdoptionDevicesFailed = r.AdoptionDevicesFailed
                            }
                        };
                    }

                    if (!String.IsNullOrEmpty(r.Ports))
                    {
                        // Splits on commas and drops repeats without trimming. For example
                        // "80,443,80" gives {"80","443"}, but "80, 443" keeps " 443" with its
                        // leading space.
                        model.Ports = new HashSet<string>(r.Ports.Split(new[] {','}).Distinct());
                    }

                    var filterXml = r.FilterXml;
                    if (!string.IsNullOrEmpty(filterXml))
                    {
                        var filterDoc = XDocument.Parse(filterXml);

                        // The filter XML is read as a root whose Beacon children carry a
                        // BeaconName attribute and TaskStep children with a TaskStepID attribute.
                        var beacons = filterDoc.Root.Elements("Beacon");
                        if (beacons != null)
                        {
                            // Beacons with no BeaconName attribute or an empty one are left out of
                            // the server set.
                            model.BeaconServers = new HashSet<string>(beacons.Select(x =>
                            {
                                var attr = x.Attribute("BeaconName");
                                return attr == null
                                    ? null
                                    : attr.Value;
                            }).Where(x => !String.IsNullOrEmpty(x)).Distinct().ToArray());

                            // Each TaskStepID is parsed as an int and cast to InventoryType. For
                            // example TaskStepID="3" becomes (InventoryType)3. Missing or
                            // non-numeric IDs are skipped, and the cast does not check that the
                            // number is a defined member.
                            model.DiscoveryTypes = new HashSet<InventoryType>(
                                beacons.Elements("TaskStep").Select(x =>
                                {
                                    var attr = x.Attribute("TaskStepID");
                                    if (attr == null) return null;

                                    var str = attr.Value;
                                    int i;
                                    if (!Int32.TryParse(str, out i)) return null;

                                    return (InventoryType?)i;
                                }).Where(x => x != null).Cast<InventoryType>());
                        }
                    }

                    {
                        var ipFilterXml = r.IPAddressRangesXml;
                        if (!string.IsNullOrEmpty(ipFilterXml))
                        {
                            var ipFilterDoc = XDocument.Parse(ipFilterXml);
                            // Each IPAddressRange element supplies Include, IPAddressRangeFrom and
                            // IPAddressRangeTo attributes as unsigned 32-bit numbers.
                            var ipAddressRanges = ipFilterDoc.Root.Elements("IPAddressRange");
                            if(ipAddressRanges != null)

                            {
                                // This Select is not materialized here, so the attributes are read
                                // and parsed each time IPAddressRanges is enumerated, and a bad
                                // number only throws at that point.
                                model.IPAddressRanges = ipAddressRanges.Select(x =>
                                {
                                    var ipAddressRangeFrom = x.Attribute("IPAddressRangeFrom");
                                    var ipAddressRangeTo = x.Attribute("IPAddressRangeTo");
                                    // Include is true only for the exact text "1". A missing From
                                    // becomes 0 and a missing To becomes UInt32.MaxValue, so an
                                    // element with neither bound covers the whole 32-bit range.
                                    return new IPAddressRange()
                                    {
                                        Include =
                                            string.Equals(x.Attribute("Include").Value, "1"),
                                        IPAddressRangeFrom =
                                            ipAddressRangeFrom == null
                                                ? 0
                                                : UInt32.Parse(ipAddressRangeFrom.Value),
                                        IPAddressRangeTo =
                                            ipAddressRangeTo == null
                                                ? UInt32.MaxValue
                                                : UInt32.Parse(ipAddressRangeTo.Value)
                                    };
                                });
                            }
                        }

                        // Site names come from the targets array read before the loop, filtered to
                        // this rule's ID.
                        model.Sites =
                            beaconRuleTargets.Where(t => t.BeaconRuleID == r.BeaconRuleID).Select(
                                t => t.Name).ToArray();

                        return model;
                    }
                }).ToArray();

            // Gathers the current and last-run status IDs of every rule, with 0 standing for "no
            // run". For example, rules with (5,3) and (5,0) give [5,3].
            var requiredExecutionResults = ruleList
                .SelectMany(m => new[] { m.TaskExecutionStatusID, m.LastRunTaskExecutionStatusID })
                .Distinct()
                .Where(i => i != 0).ToArray();

            // ToLookup forced in order to avoid multiple DB roundtrips
            var executionResults =
                Session.Query<RuleExecutionResultsModel>()
                .Where(x => requiredExecutionResults.Contains(x.TaskExecutionStatusID))
                .ToLookup(x => x.TaskExecutionStatusID);

            // Returns an empty sequence for an ID with no fetched results, and otherwise that ID's
            // rows ordered by TaskStepID.
            Func<int, IEnumerable<RuleExecutionResultsModel>> getRuleExecutionResults = i =>
            {
                if (!executionResults.Contains(i)) return Enumerable.Empty<RuleExecutionResultsModel>();

                return executionResults[i].OrderBy(r => r.TaskStepID);
            };
            // Results are attached only after the whole list is built, because the batched query
            // needs every rule's status IDs first.
            foreach (var r in ruleList)
            {
                r.CurrentRunResults = getRuleExecutionResults(r.TaskExecutionStatusID);
                r.LastRunResults = getRuleExecutionResults(r.LastRunTaskExecutionStatusID);
            }
            return ruleList;
        }

        /// <summary>
        /// Walks the periodic, daily, weekly and monthly trigger lists in that order. Each trigger
        /// overwrites Frequency and Time, so the last trigger processed decides them. For example,
        /// a schedule with one daily and one weekly trigger ends up Weekly.
        /// </summary>
        private void MapBeaconScheduleToModelSchedule(Schedule scheduleBeacon, SchedulesListModel schedule)
        {
            scheduleBeacon.PeriodicTriggers.ForEach(x =>
            {
                // A periodic trigger with TimeOfDay start mode maps to AsSoonAsPossible, and any
                // other start mode maps to Once.
                if (x.StartMode == RuleTriggerEnum.StartTimeMode.TimeOfDay)
                {
                    schedule.Frequency = ScheduleFrequency.AsSoonAsPossible;
                }
                else
                {
                    schedule.Frequency = ScheduleFrequency.Once;
                }

                // Only the hours, minutes and seconds of StartTime are kept. The date part is
                // always today's local date.
                schedule.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, x.StartTime.Hours, x.StartTime.Minutes,
                    x.StartTime.Seconds);

                // The hour delay wins over the minute delay. When both are 0, neither WithinHrs
                // nor WithinMin is written and earlier values stay.
                if (x.StartDelayHours != 0)
                {
                    schedule.WithinHrs = x.StartDelayHours;
                }
                else if (x.StartDelayMinutes != 0)
                {
                    schedule.WithinMin = x.StartDelayMinutes;
                }
            });

            scheduleBeacon.DailyTriggers.ForEach(x =>
            {
                schedule.Frequency = ScheduleFrequency.Daily;
                schedule.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, x.StartTime.Hours, x.StartTime.Minutes,
                    x.StartTime.Seconds);

                if (x.StartDelayHours != 0)
                {
                    schedule.WithinHrs = x.StartDelayHours;
                }
                else if (x.StartDelayMinutes != 0)
                {
                    schedule.WithinMin = x.StartDelayMinutes;
                }

                // RepeatInterval is stored as text, for example 2 becomes "2".
                schedule.Every = x.RepeatInterval.ToString();
            });

            scheduleBeacon.WeeklyTriggers.ForEach(x =>
            {
                schedule.Frequency = ScheduleFrequency.Weekly;
                schedule.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, x.StartTime.Hours, x.StartTime.Minutes,
                    x.StartTime.Seconds);

                if (x.StartDelayHours != 0)
                {
                    schedule.WithinHrs = x.StartDelayHours;
                }
                else if (x.StartDelayMinutes != 0)
                {
                    schedule.WithinMin = x.StartDelayMinutes;
                }

                // Each selected day is formatted, lowered and title-cased, so a value written as
                // "MONDAY" or "monday" becomes "Monday".
                schedule.DaysOfWeek = new string[x.SelectedDays.Count];
                for (int i = 0; i < x.SelectedDays.Count; i++)
                {
                    // A fixed en-US culture without user overrides keeps the casing independent of
                    // the server's culture settings.
                    var culture = new CultureInfo("en-US", false);
                    var text = culture.TextInfo;
                    schedule.DaysOfWeek.SetValue(text.ToTitleCase(text.ToLower($"{x.SelectedDays[i]}")), i);
                }
            });

            scheduleBeacon.MonthlyTriggers.ForEach(x =>
            {
                schedule.Frequency = ScheduleFrequency.Monthly;
                schedule.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, x.StartTime.Hours, x.StartTime.Minutes,
                    x.StartTime.Seconds);

                if (x.StartDelayHours != 0)
                {
                    schedule.WithinHrs = x.StartDelayHours;
                }
                else if (x.StartDelayMinutes != 0)
                {
                    schedule.WithinMin = x.StartDelayMinutes;
                }

                schedule.DaysOfMonth = new int[x.Days.Count];
                for (int i = 0; i < x.Days.Count; i++)
                {
                    // Each listed day is converted to an int in the same position.
                    schedule.DaysOfMonth.SetValue(Convert.ToInt32(x.Days[i]), i);
                }


                // A trigger without explicit days uses the "weekday of the Nth week" option: the
                // week name is title-cased and the week interval is stored as text.
                if ((x.Days == null) || (x.Days.Count == 0))
                {
                    var culture = new CultureInfo("en-US", false);
                    var text = culture.TextInfo;

                    schedule.SetDatePerMonthOption = true;
                    schedule.OnDayForNthWeek = text.ToTitleCase(text.ToLower($"{x.SelectedWeekDay.WeekName}"));
                    schedule.OnNthWeekForDay = $"{x.SelectedWeekDay.WeekInterval}";
                }
                else if ((x.Days != null) || (x.Days.Count > 0))
                {
                    // Otherwise the first listed day becomes the single date-per-month value.
                    schedule.SetDatePerMonthOption = false;
                    schedule.OnDatePerMonth = Convert.ToInt32(x.Days[0]);
                }
            });
        }

        public void SaveRule(RulesEditModel rule)
        {
            // Storage details live entirely in the persistence strategy.
            m_persistence.Save(rule);
        }

        public void DeleteRule(int id)
        {
            m_persistence.Delete(id);
        }

        public RuleSettingsModel GetRuleForEdit(int? idRule, bool isCopy)
        {
            RuleSettingsModel model = new RuleSettingsModel();
            // idRule.Value throws InvalidOperationException when no ID is passed, so callers must
            // supply one even when copying.
            RulesEditModel data = m_persistence.Load(idRule.Value);
            if (isCopy)
            {
                // A copy is loaded like the source, then its ID is set to 0 and its name cleared,
                // so it does not carry the source's identity or name.
                data.RuleID = 0;
                data.RuleName = string.Empty;
            }
            model.RulesModel = data;
            return model;
        }



        public void UpdateRuleStatus(RulesListModel rule)
        {
            var beaconRuleData = Session.Query<BeaconRule>().Where(x => x.BeaconRuleID == rule.RuleID).SingleOrDefault();
            // Key 0 sets Include to true and any other key sets it to false. This mirrors how
            // GetRulesList derives the key.
            beaconRuleData.Include = rule.StatusVal.Key != 0 ? false : true;
            Session.Update(beaconRuleData);
        }

        public void SetupRuleModel(RuleSettingsModel rulessettingsmodel)
        {
            Ensure.ArgumentNotNull("model", rulessettingsmodel);

            // Keys match the Include mapping used in GetRulesList and UpdateRuleStatus.
            var itemsStatus = new KeyValuePair<object, string>[]
            {
                new KeyValuePair<object, string>(0, "Enabled"),
                new KeyValuePair<object, string>(1, "Disabled"),
            };
            // Each selector is rebuilt with its current key kept and the option labels attached,
            // so the chosen value survives while the lists are added.
            rulessettingsmodel.RulesModel.StatusVal = new StringWithKey<int>(
                rulessettingsmodel.RulesModel.StatusVal.Key,
                itemsStatus);

            // Keys are the list positions 0 to 4, with 4 meaning "As soon as possible".
            var itemsFrequency = new KeyValuePair<object, string>[]
            {
                new KeyValuePair<object, string>(0, "Once"),
                new KeyValuePair<object, string>(1, "Daily"),
                new KeyValuePair<object, string>(2, "Weekly"),
                new KeyValuePair<object, string>(3, "Monthly"),
                new KeyValuePair<object, string>(4, "As soon as possible")
            };
            rulessettingsmodel.RulesModel.ScheduleDetails.Frequency = new StringWithKey<int>(
                rulessettingsmodel.RulesModel.ScheduleDetails.Frequency.Key,
                itemsFrequency);

            // Chooses whether the "within" delay is counted in minutes (0) or hours (1).
            var itemsHour = new KeyValuePair<object, string>[]
            {
                new KeyValuePair<object, string>(0, "minutes"),
                new KeyValuePair<object, string>(1, "hours"),
            };
            rulessettingsmodel.RulesModel.ScheduleDetails.Hours = new StringWithKey<int>(
                rulessettingsmodel.RulesModel.ScheduleDetails.Hours.Key,
                itemsHour);

            // Key n stands for an interval of n+1 days. For example key 0 is every day and key 2
            // every 3rd day.
            var itemsEvery = new KeyValuePair<object, string>[]
            {
                new KeyValuePair<object, string>(0, "Day"),
                new KeyValuePair<object, string>(1, "2nd day"),
                new KeyValuePair<object, string>(2, "3rd day"),
                new KeyValuePair<object, string>(3, "4th day"),
                new KeyValuePair<object, string>(4, "5th day"),
                new KeyValuePair<object, string>(5, "6th day"),
            };
            rulessettingsmodel.RulesModel.ScheduleDetails.Every = new StringWithKey<int>(
                rulessettingsmodel.RulesModel.ScheduleDetails.Every.Key,
                itemsEvery);
        }

        public bool IsRuleNameExists(string ruleName, int ruleID)
        {
            // The match ignores case because both sides are upper-cased, and rows with the given
            // ruleID are excluded so a rule does not clash with its own name. For example,
            // "Nightly" matches a stored "NIGHTLY" held by another rule.
            var ruleNameCount = Session.Query<BeaconRuleI18N>().Where(x => x.RuleName.ToUpper() == ruleName.ToUpper() && x.BeaconRuleID != ruleID).Count();
            if (ruleNameCount == 0)
                return false;
            else return true;
        }

        public bool GetRuleName(RuleSettingsModel ruleSettingsModel)
        {
            // Copies the stored name into the model and returns true when a rule with that ID
            // exists. It returns false and leaves the model unchanged when none exists.
            var ruleNameModel = Session.Query<BeaconRule>().Where(x => x.BeaconRuleID == ruleSettingsModel.RulesModel.RuleID).SingleOrDefault();
            if (ruleNameModel != null)
            {
                ruleSettingsModel.RulesModel.RuleName = ruleNameModel.RuleName;
                return true;
            }
            else return false;
        }

        public IQueryable<RuleExecutionStatusDetailsModel> GetExecutionStatusDetails(int taskExecutionStatusID)
        {
            // The table name is redirected to the table-valued function with the status ID as its
            // argument before Query is called, so the returned query reads that function's rows.
            Session.OverrideTableName<RuleExecutionStatusDetailsModel>(
                "dbo.Grid_RuleExecutionStatusDetails({0})", taskExecutionStatusID);
            return Session.Query<RuleExecutionStatusDetailsModel>();
        }
    }
}
