using Newtonsoft.Json;

namespace DordeVan.Mobile.Maui.Models
{
    /// <summary>
    ///     Declaration QrCode Object
    /// </summary>
    public class QrCodeDeclaration
    {
        /// <summary>
        ///     Default constructor
        /// </summary>
        /// <param name="loginHunter"></param>
        /// <param name="declarationDate"></param>
        /// <param name="counter"></param>
        /// <param name="speciesName"></param>
        public QrCodeDeclaration(string loginHunter, DateTime declarationDate, int counter, string speciesName, string huntingModeName, bool shouldHideHuntingMode, string departmentCode)
        {
            // All values are set once here; the properties have no setters, so the object cannot
            // change after construction.
            LoginHunter = loginHunter;
            DeclarationDate = declarationDate;
            Counter = counter;
            SpeciesName = speciesName;
            HuntingModeName = huntingModeName;
            ShouldHideHuntingMode = shouldHideHuntingMode;
            DepartmentCode = departmentCode;
        }

        /// <summary>
        ///     Login of hunter
        /// </summary>
        [JsonProperty("Login")]
        public string LoginHunter { get; }

        /// <summary>
        ///     Declaration date
        /// </summary>
        [JsonProperty("Date")]
        public DateTime DeclarationDate { get; }

        /// <summary>
        ///     Hunteds quantity
        /// </summary>
        [JsonProperty("Count")]
        public int Counter { get; }

        /// <summary>
        ///     Specie name of hunted
        /// </summary>
        [JsonProperty("Name")]
        public string SpeciesName { get; }
        
        /// <summary>
        ///     Hunting mode
        /// </summary>
        [JsonProperty("Hunting")]
        public string HuntingModeName { get; }
        
        /// <summary>
        ///     Hide qr code depends on the following parameters : Hunting mode and quantity limit
        /// </summary>
        [JsonProperty("HideHunt")]
        public bool ShouldHideHuntingMode { get; }
        
        /// <summary>
        ///     Department code of the declaration specie
        /// </summary>
        [JsonProperty("Dept")]
        public string DepartmentCode { get; }
    }
}
