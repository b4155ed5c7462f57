using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Screen subject of the blend tab: the blend view model and the source assays the tab was
    /// opened on. Two subjects are equal when they name the same source assays, in any order, so
    /// that the shell shows the blend tab already open on them instead of a new one.
    /// </summary>
    public class VALVARIABlendManagerScreenSubject : ScreenSubject
    {
        /// <summary>
        /// The blend view model the screen shows.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// The ids of the source assays the blend starts with.
        /// </summary>
        public List<Guid> SourceAssaysID { get; set; }

        /// <summary>
        /// Equal when the other subject is a blend subject of the same source assays.
        /// </summary>
        public override bool Equals(object obj)
        {
            VALVARIABlendManagerScreenSubject other = obj as VALVARIABlendManagerScreenSubject;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            HashSet<Guid> mine = new HashSet<Guid>(this.SourceAssaysID ?? new List<Guid>());
            return mine.SetEquals(other.SourceAssaysID ?? new List<Guid>());
        }

        /// <summary>
        /// The same for subjects of the same source assays.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            foreach (Guid id in (this.SourceAssaysID ?? new List<Guid>()).Distinct())
            {
                hash ^= id.GetHashCode();
            }
            return hash;
        }
    }
}
