/*
 * Gives each caller a new SettingsModel, already loaded and unmodified, behind ISettingsModel.
 */
namespace CertifGalvono.Model
{
    class SettingsModelBuilder
    {
        public static ISettingsModel GetNewSettings()
        {
                return new SettingsModel();
        }
    }
}
