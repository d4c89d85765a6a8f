/*
 * Copies settings in both directions between view models whose properties carry BeaconAttribute
 * and a PolicySummary, and between a SchedulesEditModel and the trigger lists of a Schedule. For
 * policies, each attributed property is matched to a summary setting by the attribute's Name.
 * Outgoing values become strings pushed through a DictionaryValueProvider, and incoming strings
 * are parsed by the wrapper type of the summary property. Port lists travel as comma-separated
 * text, and three boolean settings are held in the view model as ints: 0 means not set, and 1 and
 * 2 each stand for one boolean value. For schedules, MapScheduleToModel reads a single trigger and
 * MapModelToSchedule writes a single trigger, and both use the two private helpers for start time
 * and start delay, where Hours.Key 1 means hours and 0 means minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Welrotec.Beacon.Data;
using Welrotec.Beacon.Data.Scheduling;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Beacons;
using GalveTix.Implementation.Configuring.ConfApi;
using Newtonsoft.Json;

namespace Welrotec.Web.Logic.Persistence
{
    public class BeaconUtils
    {
        /// <summary>
        /// Setting names whose view-model property is a List&lt;Port&gt; and whose summary value is
        /// a comma-separated string of port numbers. Both mapping directions check this set before
        /// any other handling, so a name listed here never reaches the type-based branches.
        /// </summary>
        private static HashSet<string> ATTRIBUTES_PORTLIST = new HashSet<string>() { "BDiscoveryOptionsScanPortsList", "BDiscoveryOptionsOraclePortsList", "BDiscoveryOptionsSQLPortsList", "BDiscoveryOptionsV12NPortsList", "BDiscoveryOptionsOracleVMPortsList" };
        /// <summary>
        /// Pushes every BeaconAttribute-marked property of model into summary, keyed by the
        /// attribute's Name. Each property gets its own provider and its own OverrideValues call.
        /// Properties without the attribute are ignored. The special names are checked before the
        /// general case, because the general case would write the raw int instead of
        /// "true"/"false".
        /// </summary>
        public static void MapViewModelToSummary<T>(T model, PolicySummary summary)
        {
            var type = summary.GetType();
            var propertyInfos = model.GetType().GetProperties();
            foreach (var info in propertyInfos)
            {
                // Inherited attributes are not looked up, and only the first BeaconAttribute on a
                // property is used.
                var attributes = info.GetCustomAttributes(typeof(BeaconAttribute), false);
                if (attributes.Count() != 0)
                {
                    var beaconAttribute = (BeaconAttribute)attributes[0];
                    if (beaconAttribute != null)
                    {
                        if(ATTRIBUTES_PORTLIST.Contains(beaconAttribute.Name))
                        {
                            var valueObject = info.GetValue(model, null);
                            // Values that are not a List<Port>, including null, write nothing for
                            // this setting. Null entries are dropped, so ports 80, null and 443
                            // become "80,443".
                            if(valueObject is List<Port>)
                            {
                                var updateProvider = new DictionaryValueProvider();
                                var updatedPorts = (List<Port>)valueObject;
                                var updatedPortsAsString = string.Join(",", updatedPorts.Where(p => p != null).Select(p => Convert.ToString(p.PortNumber)));
                                updateProvider.SetValue(beaconAttribute.Name, updatedPortsAsString);
                                summary.OverrideValues(updateProvider);
                            }
                        }
                        else if (beaconAttribute.Name == "BAdoptionPerformAdoption")
                        {
                            var value = (Int32)info.GetValue(model, null);
                            var updateProvider = new DictionaryValueProvider();
                            if (value == 1)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "true");
                            }
                            else if (value == 2)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "false");
                            }
                            if (value != 0)
                            {
                                summary.OverrideValues(updateProvider);
                            }
                        }
                        else if (beaconAttribute.Name == "CUsageAgentDisabled")
                        {
                            var value = (Int32)info.GetValue(model, null);
                            var updateProvider = new DictionaryValueProvider();
                            if (value == 1)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "false");
                            }
                            else if (value == 2)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "true");
                            }
                            if (value != 0)
                            {
                                summary.OverrideValues(updateProvider);
                            }
                        }
                        else if (beaconAttribute.Name == "CTrackerCALInventory")
                        {
                            // Same encoding as BAdoptionPerformAdoption: 1 is "true", 2 is
                            // "false", and 0 writes nothing.
                            var value = (int)info.GetValue(model, null);
                            var updateProvider = new DictionaryValueProvider();
                            if (value == 1)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "true");
                            }
                            else if (value == 2)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, "false");
                            }
                            if (value != 0)
                            {
                                summary.OverrideValues(updateProvider);
                            }
                        }
                        else
                        {
                            var updateProvider = new DictionaryValueProvider();
                            var value = info.GetValue(model, null);
                            if(value != null)
                            {
                                updateProvider.SetValue(beaconAttribute.Name, value.ToString());
                                summary.OverrideValues(updateProvider);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills model from summary. For each summary property it looks for model properties whose
        /// first BeaconAttribute Name equals UniqueName, and sets the first match. Summary
        /// properties with no matching model property are skipped. The value is parsed from
        /// StringValue according to the wrapper's runtime type.
        /// </summary>
        public static void MapSummaryToViewModel<T>(PolicySummary summary, T model)
        {
            // The value provider is consulted only for the tri-state booleans. It distinguishes a
            // stored value from the StringValue a setting reports when nothing was stored.
            var updatedProperties = summary.ValueProvider;
            summary.AllProperties.ForEach(settingsProperties =>
            {
                var type = ((Object)model).GetType();
                // The attribute query is run again for every summary property and deferred, so
                // Count and First below each enumerate the model's properties once more.
                var propertyInfos = type.GetProperties().Where(x1 =>
                    x1.GetCustomAttributes(typeof(BeaconAttribute), false).Count() != 0 && ((BeaconAttribute)x1.GetCustomAttributes(typeof(BeaconAttribute), false)[0]).Name == settingsProperties.UniqueName);
                if (propertyInfos.Count() != 0)
                {
                   
                    // Cases are tried in order: port-list names first, then the wrapper type. Enum
                    // settings are stored as their integer text and read with int.Parse, so a name
                    // such as "Low" would throw FormatException.
                    object value;
                    if(ATTRIBUTES_PORTLIST.Contains(settingsProperties.UniqueName))
                    {
                        var updatedPorts = new List<Port>();
                        // Each comma-separated piece becomes a Port with the text as its
                        // PortNumber, so "80,443" gives two ports. An empty string still yields
                        // one Port with an empty number, because Split returns a single empty
                        // element.
                        settingsProperties.StringValue.Split(',').ToList().ForEach(x => {
                            updatedPorts.Add(new Port { PortNumber = x });
                        });
                        value = updatedPorts;
                    }
                    else if (settingsProperties is PropertyWrapperEnum)
                        value = int.Parse(settingsProperties.StringValue);
                    else if (settingsProperties is PropertyWrapperString)
                        value = settingsProperties.StringValue;
                    else if (settingsProperties is PropertyWrapperInt)
                        value = Int32.Parse(settingsProperties.StringValue);
                    else if (settingsProperties is PropertyWrapperBool)
                    {
                        if (settingsProperties.UniqueName == "BAdoptionPerformAdoption")
                        {
                            if (updatedProperties.HasValue(settingsProperties.UniqueName))
                            {
                                value = (Boolean.Parse(settingsProperties.StringValue)) ? 1 : 2;
                            }
                            else
                            {
                                // With no stored value the model gets 0. MapViewModelToSummary
                                // skips 0, so an unset setting stays unset after saving.
                                value = 0;
                            }
                        }
                        else if (settingsProperties.UniqueName == "CUsageAgentDisabled")
                        {
                            if (updatedProperties.HasValue(settingsProperties.UniqueName))
                            {
                                value = (Boolean.Parse(settingsProperties.StringValue)) ? 2 : 1;
                            }
                            else
                            {
                                value = 0;
                            }
                        }
                        else if (settingsProperties.UniqueName == "CTrackerCALInventory")
                        {
                            if (updatedProperties.HasValue(settingsProperties.UniqueName))
                            {
                                value = (Boolean.Parse(settingsProperties.StringValue)) ? 1 : 2;
                            }
                            else
                            {
                                value = 0;
                            }
                        }
                        else
                        {
                            // Boolean.Parse ignores case and surrounding whitespace. Any text
                            // other than true or false throws FormatException.
                            value = Boolean.Parse(settingsProperties.StringValue);
                        }
                    }
                    else
                        throw new NotImplementedException("Mapping for other types of datatypes not implemented");

                    // The parsed object must match the property's type, for example an int for an
                    // int property, or SetValue throws ArgumentException.
                    propertyInfos.First().SetValue(model, value, null);
                }
            });
        }
        /// <summary>
        /// Trigger lists are checked in the order periodic, daily, weekly, monthly. The first
        /// non-empty list wins, only its first trigger is read, and the method returns. If every
        /// list is empty, model is left unchanged. Each list must be non-null, because Count is
        /// read on all lists up to the first non-empty one.
        /// </summary>
        public static void MapScheduleToModel(Schedule schedule, SchedulesEditModel model)
        {
            if (schedule.PeriodicTriggers.Count != 0)
            {
                PeriodicRuleTrigger newTrigger = schedule.PeriodicTriggers[0];

                MapCommonTriggerPropertiesToModel(newTrigger, model);

                switch (newTrigger.TriggeringBehaviour)
                {
                    case PeriodicRuleTrigger.TriggeringBehaviourTypes.Logon:
                        model.SelectFrequency(ScheduleFrequency.AtLogin);
                        break;
                    case PeriodicRuleTrigger.TriggeringBehaviourTypes.OnShutdown:
                        model.SelectFrequency(ScheduleFrequency.AtShutDown);
                        break;
                    case PeriodicRuleTrigger.TriggeringBehaviourTypes.OnIdle:
                        model.SelectFrequency(ScheduleFrequency.Once);
                        break;

                    case PeriodicRuleTrigger.TriggeringBehaviourTypes.OnNetworkConnect:
                        model.SelectFrequency(ScheduleFrequency.AfterNetworkAvailable);
                        break;


                }
                return;
            }

            if (schedule.DailyTriggers.Count != 0)
            {
                var dailyTrigger = schedule.DailyTriggers[0];
                MapCommonTriggerPropertiesToModel(dailyTrigger, model);

                model.SelectFrequency(ScheduleFrequency.Daily);
                model.Every.Key = dailyTrigger.RepeatInterval - 1;
                return;
            }

            if (schedule.WeeklyTriggers.Count != 0)
            {
                var weeklyTrigger = schedule.WeeklyTriggers[0];
                MapCommonTriggerPropertiesToModel(weeklyTrigger, model);

                // Only the days in SelectedDays are set to true. Days not listed keep whatever
                // value the model already had.
                model.SelectFrequency(ScheduleFrequency.Weekly);
                (weeklyTrigger.SelectedDays).ForEach(x =>
                {
                    switch (x)
                    {
                        case DayOfTheWeek.Monday:
                            model.WeeklyFrequencies.Monday = true;
                            break;
                        case DayOfTheWeek.Tuesday:
                            model.WeeklyFrequencies.Tuesday = true;
                            break;
                        case DayOfTheWeek.Wednesday:
                            model.WeeklyFrequencies.Wednesday = true;
                            break;
                        case DayOfTheWeek.Thursday:
                            model.WeeklyFrequencies.Thursday = true;
                            break;
                        case DayOfTheWeek.Friday:
                            model.WeeklyFrequencies.Friday = true;
                            break;
                        case DayOfTheWeek.Saturday:
                            model.WeeklyFrequencies.Saturday = true;
                            break;
                        case DayOfTheWeek.Sunday:
                            model.WeeklyFrequencies.Sunday = true;
                            break;

                    }
                }
                );
                return;
            }

            if (schedule.MonthlyTriggers.Count != 0)
            {
                var monthlyTrigger = schedule.MonthlyTriggers[0];
                MapCommonTriggerPropertiesToModel(monthlyTrigger, model);

                model.SelectFrequency(ScheduleFrequency.Monthly);
                // A new ScheduleMonthlyFrequency replaces any existing one, so only the trigger
                // and the constructor's defaults decide these fields.
                model.MonthlyFrequencies = new ScheduleMonthlyFrequency();

                if (monthlyTrigger.Days == null || monthlyTrigger.Days.Count == 0)
                {
                    model.MonthlyFrequencies.SetDatePerMonthOption = true;
                    // Enum names are stored as text, for example "Tuesday" and "Second".
                    // MapModelToSchedule parses them back with Enum.Parse.
                    model.MonthlyFrequencies.OnDayForNthWeek = monthlyTrigger.SelectedWeekDay.WeekName.ToString();
                    model.MonthlyFrequencies.OnNthWeekForDay = monthlyTrigger.SelectedWeekDay.WeekInterval.ToString();

                    // Weekdays map to dropdown keys starting on Sunday: Sunday is 1, Monday is 2,
                    // and so on up to Saturday at 7.
                    if (!String.IsNullOrEmpty(monthlyTrigger.SelectedWeekDay.WeekName.ToString()))
                    {
                        if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Sunday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 1;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Monday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 2;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Tuesday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 3;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Wednesday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 4;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Thursday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 5;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Friday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 6;
                        else if (monthlyTrigger.SelectedWeekDay.WeekName == DayOfTheWeek.Saturday)
                            model.MonthlyFrequencies.DayForNthWeek.Key = 7;
                    }
                    // First to Fourth map to keys 1 to 4, and Last maps to 5.
                    if (!String.IsNullOrEmpty(monthlyTrigger.SelectedWeekDay.WeekInterval.ToString()))
                    {
                        if (monthlyTrigger.SelectedWeekDay.WeekInterval == DayOfWeekInterval.First)
                            model.MonthlyFrequencies.NthDayOfMonth.Key = 1;
                        else if (monthlyTrigger.SelectedWeekDay.WeekInterval == DayOfWeekInterval.Second)
                            model.MonthlyFrequencies.NthDayOfMonth.Key = 2;
                        else if (monthlyTrigger.SelectedWeekDay.WeekInterval == DayOfWeekInterval.Third)
                            model.MonthlyFrequencies.NthDayOfMonth.Key = 3;
                        else if (monthlyTrigger.SelectedWeekDay.WeekInterval == DayOfWeekInterval.Fourth)
                            model.MonthlyFrequencies.NthDayOfMonth.Key = 4;
                        else if (monthlyTrigger.SelectedWeekDay.WeekInterval == DayOfWeekInterval.Last)
                            model.MonthlyFrequencies.NthDayOfMonth.Key = 5;
                    }
                }
                else if (monthlyTrigger.Days != null || monthlyTrigger.Days.Count > 0)
                {
                    // Only the first entry of Days is shown. The text is converted with
                    // Convert.ToInt32, so "15" gives 15.
                    model.MonthlyFrequencies.SetDatePerMonthOption = false;
                    model.MonthlyFrequencies.OnDatePerMonth = Convert.ToInt32(monthlyTrigger.Days[0]);
                }
            }
        }

        /// <summary>
        /// Builds one new trigger from the selected frequency and replaces the matching trigger
        /// list on schedule with a new list holding only that trigger. The other trigger lists on
        /// schedule are not touched here.
        /// </summary>
        public static void MapModelToSchedule(SchedulesEditModel model, Schedule schedule)
        {
            Ensure.ArgumentNotNull("schedule", schedule);
            // Frequency.Key is cast straight to the enum. A key with no case below reaches default
            // and throws ArgumentOutOfRangeException.
            var frequency = (ScheduleFrequency)(model.Frequency.Key);

            switch (frequency)
            {
                case ScheduleFrequency.Once:

                    var onceTrigger = new PeriodicRuleTrigger();
                    // A one-off run is stored as an OnIdle periodic trigger, and
                    // MapScheduleToModel reads it back as Once.
                    onceTrigger.TriggeringBehaviour = PeriodicRuleTrigger.TriggeringBehaviourTypes.OnIdle;
                    MapCommonTriggerPropertiesFromModel(model, onceTrigger);

                    schedule.PeriodicTriggers = new TriggerList<PeriodicRuleTrigger>();
                    schedule.PeriodicTriggers.Add(onceTrigger);

                    break;
                case ScheduleFrequency.Daily:

                    var dailyTrigger = new DailyRuleTrigger();
                    // Adds one to the zero-based dropdown key, so key 2 becomes a repeat interval
                    // of 3 days.
                    dailyTrigger.RepeatInterval = model.Every.Key + 1;
                    dailyTrigger.SelectedRepeatType = RepeatType.EveryDay;
                    MapCommonTriggerPropertiesFromModel(model, dailyTrigger);

                    schedule.DailyTriggers = new TriggerList<DailyRuleTrigger>();
                    schedule.DailyTriggers.Add(dailyTrigger);

                    break;
                case ScheduleFrequency.Weekly:

                    var weeklyTrigger = new WeeklyRuleTrigger();
                    MapCommonTriggerPropertiesFromModel(model, weeklyTrigger);
                    // Checked days are added in order from Monday to Sunday. With no boxes
                    // checked, the trigger is saved with no selected days.
                    if (model.WeeklyFrequencies.Monday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Monday);
                    if (model.WeeklyFrequencies.Tuesday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Tuesday);
                    if (model.WeeklyFrequencies.Wednesday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Wednesday);
                    if (model.WeeklyFrequencies.Thursday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Thursday);
                    if (model.WeeklyFrequencies.Friday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Friday);
                    if (model.WeeklyFrequencies.Saturday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Saturday);
                    if (model.WeeklyFrequencies.Sunday)
                        weeklyTrigger.SelectedDays.Add(DayOfTheWeek.Sunday);

                    schedule.WeeklyTriggers = new TriggerList<WeeklyRuleTrigger>();
                    schedule.WeeklyTriggers.Add(weeklyTrigger);
                    break;
                case ScheduleFrequency.Monthly:

                    var monthlyTrigger = new MonthlyRuleTrigger();

                    // In the Nth-weekday mode both strings must be enum names, such as "Second"
                    // and "Friday". Otherwise Enum.Parse throws.
                    if (model.MonthlyFrequencies.SetDatePerMonthOption)
                    {
                        var newSelectedWeekDay = new WeekDay();
                        newSelectedWeekDay.WeekInterval = (DayOfWeekInterval)Enum.Parse(typeof(DayOfWeekInterval), model.MonthlyFrequencies.OnNthWeekForDay);
                        newSelectedWeekDay.WeekName = (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), model.MonthlyFrequencies.OnDayForNthWeek);
                        monthlyTrigger.SelectedWeekDay = newSelectedWeekDay;
                    }
                    else if (!model.MonthlyFrequencies.SetDatePerMonthOption)
                    {
                        // A new trigger may start with Days as null, so the list is created before
                        // the chosen date is added as text.
                        if (monthlyTrigger.Days == null)
                            monthlyTrigger.Days = new List<String>();
                        monthlyTrigger.Days.Add(model.MonthlyFrequencies.OnDatePerMonth.ToString());
                    }
                    // All twelve months are selected, so the monthly pattern applies in every
                    // month.
                    monthlyTrigger.SelectedMonths.Add(MonthName.January);
                    monthlyTrigger.SelectedMonths.Add(MonthName.February);
                    monthlyTrigger.SelectedMonths.Add(MonthName.March);
                    monthlyTrigger.SelectedMonths.Add(MonthName.April);
                    monthlyTrigger.SelectedMonths.Add(MonthName.May);
                    monthlyTrigger.SelectedMonths.Add(MonthName.June);
                    monthlyTrigger.SelectedMonths.Add(MonthName.July);
                    monthlyTrigger.SelectedMonths.Add(MonthName.August);
                    monthlyTrigger.SelectedMonths.Add(MonthName.September);
                    monthlyTrigger.SelectedMonths.Add(MonthName.October);
                    monthlyTrigger.SelectedMonths.Add(MonthName.November);
                    monthlyTrigger.SelectedMonths.Add(MonthName.December);

                    MapCommonTriggerPropertiesFromModel(model, monthlyTrigger);

                    schedule.MonthlyTriggers = new TriggerList<MonthlyRuleTrigger>();
                    schedule.MonthlyTriggers.Add(monthlyTrigger);
                    break;
                case ScheduleFrequency.AtLogin:
                    var loginTrigger = new PeriodicRuleTrigger();
                    loginTrigger.TriggeringBehaviour = PeriodicRuleTrigger.TriggeringBehaviourTypes.Logon;
                    // Login triggers pass StartTimeMode.AtTime instead of the helper's default
                    // AtDateAndTime.
                    MapCommonTriggerPropertiesFromModel(model, loginTrigger, RuleTriggerEnum.StartTimeMode.AtTime);
                    schedule.PeriodicTriggers = new TriggerList<PeriodicRuleTrigger>();
                    schedule.PeriodicTriggers.Add(loginTrigger);


                    break;
                case ScheduleFrequency.AtShutDown:

                    var iShutdownTrigger = new PeriodicRuleTrigger();

                    // Shutdown triggers are filled in directly rather than through the helper.
                    // StartTime is the current time of day, not model.Time, and StartDate is not
                    // set.
                    iShutdownTrigger.StopMode = RuleTriggerEnum.StopTimeMode.NoStop;
                    iShutdownTrigger.StartMode = RuleTriggerEnum.StartTimeMode.AtTime;
                    iShutdownTrigger.StartTime = DateTime.Now.TimeOfDay;
                    iShutdownTrigger.TriggeringBehaviour = PeriodicRuleTrigger.TriggeringBehaviourTypes.OnShutdown;

                    // Hours.Key 1 stores the duration as hours and 0 stores it as minutes. Any
                    // other key leaves both delays unset.
                    if (model.Hours.Key == 1)
                    {
                        iShutdownTrigger.StartDelayHours = model.TimeDuration;
                    }
                    else
                        if (model.Hours.Key == 0)
                    {
                        iShutdownTrigger.StartDelayMinutes = model.TimeDuration;
                    }
                    iShutdownTrigger.TriggerUID = Guid.NewGuid();
                    schedule.PeriodicTriggers = new TriggerList<PeriodicRuleTrigger>();
                    schedule.PeriodicTriggers.Add(iShutdownTrigger);

                    break;

                case ScheduleFrequency.AfterNetworkAvailable:

                    // Built the same way as the shutdown trigger, including the current time as
                    // StartTime and the delay unit chosen by Hours.Key, but with the
                    // OnNetworkConnect behaviour.
                    var iAfterNetworkAvailableTrigger = new PeriodicRuleTrigger();

                    iAfterNetworkAvailableTrigger.StopMode = RuleTriggerEnum.StopTimeMode.NoStop;
                    iAfterNetworkAvailableTrigger.StartMode = RuleTriggerEnum.StartTimeMode.AtTime;
                    iAfterNetworkAvailableTrigger.StartTime = DateTime.Now.TimeOfDay;
                    iAfterNetworkAvailableTrigger.TriggeringBehaviour = PeriodicRuleTrigger.TriggeringBehaviourTypes.OnNetworkConnect;

                    if (model.Hours.Key == 1)
                    {
                        iAfterNetworkAvailableTrigger.StartDelayHours = model.TimeDuration;
                    }
                    else
                        if (model.Hours.Key == 0)
                    {
                        iAfterNetworkAvailableTrigger.StartDelayMinutes = model.TimeDuration;
                    }
                    iAfterNetworkAvailableTrigger.TriggerUID = Guid.NewGuid();


                    schedule.PeriodicTriggers = new TriggerList<PeriodicRuleTrigger>();
                    schedule.PeriodicTriggers.Add(iAfterNetworkAvailableTrigger);

                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void MapCommonTriggerPropertiesToModel(RuleTriggerBase baseTrigger, SchedulesEditModel model)
        {
            model.Time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, baseTrigger.StartTime.Hours, baseTrigger.StartTime.Minutes, baseTrigger.StartTime.Seconds);

            // Hours take precedence: with StartDelayHours 2 the model gets TimeDuration 2 and
            // Hours.Key 1, even if minutes are also set. With both delays at zero, TimeDuration
            // and Hours.Key keep their previous values.
            if (baseTrigger.StartDelayHours != 0)
            {
                model.TimeDuration = baseTrigger.StartDelayHours;
                model.Hours.Key = 1;
            }
            else if (baseTrigger.StartDelayMinutes != 0)
            {
                model.TimeDuration = baseTrigger.StartDelayMinutes;
                model.Hours.Key = 0;
            }
        }

        /// <summary>
        /// Writes the fields shared by the non-event triggers. StartDate is the current moment and
        /// TriggerUID is a new Guid, so every save produces a trigger with a fresh identifier.
        /// </summary>
        private static void MapCommonTriggerPropertiesFromModel(SchedulesEditModel model, RuleTriggerBase baseTrigger, RuleTriggerEnum.StartTimeMode startMode = RuleTriggerEnum.StartTimeMode.AtDateAndTime)
        {
            baseTrigger.StopMode = RuleTriggerEnum.StopTimeMode.NoStop;
            baseTrigger.StartMode = startMode;
            baseTrigger.StartTime = model.Time.TimeOfDay;
            baseTrigger.StartDate = DateTime.Now;
            baseTrigger.TriggerUID = Guid.NewGuid();

            if (model.Hours.Key == 1)
            {
                baseTrigger.StartDelayHours = model.TimeDuration;
            }
            else if (model.Hours.Key == 0)
            {
                baseTrigger.StartDelayMinutes = model.TimeDuration;
            }
        }

    }
}
