using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Welrotec.Discovery.API;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// Works out which targets of the beacon policy a device falls in: those whose device name or IP
    /// address pattern (<c>*</c> standing for any characters, case ignored) matches the device, or one of
    /// whose name or IP address filters takes it in, and none of whose filters leaves it out.
    /// </summary>
    public class DeviceToTargetCalculator
    {
        private readonly TargetCollection m_Targets;
        private readonly object m_Subnets;
        private readonly bool m_IgnoreCase;

        /// <param name="targets">The targets of the policy.</param>
        /// <param name="subnets">The subnets of the sites; none where null.</param>
        /// <param name="ignoreCase">Whether names match in any case.</param>
        public DeviceToTargetCalculator(TargetCollection targets, object subnets, bool ignoreCase)
        {
            m_Targets = targets ?? new TargetCollection();
            m_Subnets = subnets;
            m_IgnoreCase = ignoreCase;
        }

        public TargetingSet GetTargetsForDevice(Device device)
        {
            var set = new TargetingSet();
            foreach (Target target in m_Targets)
            {
                List<SimpleFilter> matching = target.Filters.OfType<SimpleFilter>().Where(f => Matches(f.FilterValue, f is SubnetFilter ? device.IPAddress : device.DeviceName)).ToList();
                if ((Matches(target.DeviceNamePattern, device.DeviceName) || Matches(target.IPAddressPattern, device.IPAddress) || matching.Any(f => f.Include))
                    && !matching.Any(f => !f.Include))
                {
                    set.Targets.Add(target);
                }
            }
            return set;
        }

        private bool Matches(string pattern, string value)
        {
            if (string.IsNullOrEmpty(pattern) || value == null)
            {
                return false;
            }
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$";
            return Regex.IsMatch(value, regex, m_IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
        }
    }
}
