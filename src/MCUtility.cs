using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Checks around the molecular characterization of assays before and after they are
    /// characterized.
    /// </summary>
    public static class MCUtility
    {
        /// <summary>
        /// Whether the assays may be characterized: library assays with molecular
        /// characterization have it run again, so the user is asked first; true when none is such
        /// an assay or the user agrees.
        /// </summary>
        public static bool ConfirmCharacterizeLibraryAssayWithMC(List<IValvariaAssay> assays)
        {
            List<string> names = GetLibraryAssaysWithMC(assays);
            if (names.Count == 0) return true;
            VALVARIAMessageBoxResult answer = VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                string.Format(VALVARIABasicScreensResource.MessageConfirmCharacterizeLibraryAssayWithMC, string.Join(", ", names)),
                VALVARIAMessageBoxWindowButton.OKButton, VALVARIAMessageBoxWindowImage.QuestionMark);
            // 1 is the OK answer.
            return answer.Equals(new VALVARIAMessageBoxResult(1));
        }

        /// <summary>
        /// The names of the library assays among them that have molecular characterization.
        /// </summary>
        public static List<string> GetLibraryAssaysWithMC(List<IValvariaAssay> assays)
        {
            if (assays == null) return new List<string>();
            return assays.Where(a => a != null && a.IsFromLibrary && a.MolecularCharacterization).Select(a => a.Name).ToList();
        }

        /// <summary>
        /// The names of the assays among them that have molecular characterization but no
        /// molecular distribution profile; when showMessage is set they are reported.
        /// </summary>
        public static List<string> checkMolecularCharacterizationProfile(List<IValvariaAssay> assays, bool showMessage)
        {
            List<string> missing = new List<string>();
            if (assays == null) return missing;
            foreach (IValvariaAssay assay in assays)
            {
                if (assay == null || !assay.MolecularCharacterization) continue;
                if (assay.MolChar == null || assay.MolChar.ListMolDistribution == null || assay.MolChar.ListMolDistribution.Count == 0)
                    missing.Add(assay.Name);
            }
            if (showMessage && missing.Count > 0)
                VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageMCProfileMissing, string.Join(", ", missing)));
            return missing;
        }
    }
}
