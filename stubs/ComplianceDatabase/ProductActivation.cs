// Stand-in for the product activation (part of the product's licence): the activation always refuses.
// No product is activated here, so no role of the business reporting portal is activated and no
// devices or servers may be managed; nothing here changes that.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API.Cognos;

namespace GalveTix.Compliance.Database.API
{
    public sealed class ProductActivation
    {
        private static readonly ProductActivation s_Instance = new ProductActivation();

        private ProductActivation()
        {
            CognosRoleActivation = System.Enum.GetValues(typeof(CognosRoleType)).Cast<CognosRoleType>()
                .ToDictionary(role => role, role => (ICognosRole)new NotActivatedRole());
        }

        public static ProductActivation Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// The roles of the business reporting portal, each with the resources that its activation opens: none.
        /// </summary>
        public IDictionary<CognosRoleType, ICognosRole> CognosRoleActivation { get; private set; }

        /// <summary>
        /// How many devices may be managed (active): none, as nothing is activated.
        /// </summary>
        public int GetMaxManagedDevices()
        {
            return 0;
        }

        /// <summary>
        /// How many servers may be managed (active): none, as nothing is activated.
        /// </summary>
        public int GetMaxManagedServers()
        {
            return 0;
        }

        private sealed class NotActivatedRole : ICognosRole
        {
            private static readonly IList<string> s_None = new string[0];

            public IList<string> Resources
            {
                get { return s_None; }
            }

            public bool IsUnlimited
            {
                get { return false; }
            }

            public int Limit
            {
                get { return 0; }
            }
        }
    }
}
