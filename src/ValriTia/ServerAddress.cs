/*
 * Builds the full URLs of the server PHP endpoints once, when the class is first used, from the
 * PortalUrlRoot app setting or a built-in default root.
 */
namespace ValriTia
{
    public static class ServerAddress
    {
        /// <summary>
        /// Each endpoint is joined to this root by plain concatenation, so a configured value must
        /// end with a slash; changes to the setting after type initialization are not seen.
        /// </summary>
        public static readonly string UrlDbServBelmenia = System.Configuration.ConfigurationManager.AppSettings["PortalUrlRoot"] ?? "http://dbserver.example/";
        public static readonly string UrlDbSarvBelmeniaPhp = UrlDbServBelmenia + "Program/php/";

        /// <summary>
        /// アクセスURLを取得(InsertThemeList)
        /// </summary>
        public static readonly string PhpInsertThemeList = UrlDbSarvBelmeniaPhp + "insertThemelist.php";

        /// <summary>
        /// アクセスURLを取得(UpdateThemeListErr)
        /// </summary>
        public static readonly string PhpUpdateThemeListErr = UrlDbSarvBelmeniaPhp + "updateThemelistErr.php";

        /// <summary>
        /// アクセスURLを取得(GetThemeList)
        /// </summary>
        public static readonly string PhpGetThemeList = UrlDbSarvBelmeniaPhp + "getThemelist.php";

        /// <summary>
        /// アクセスURLを取得(DeleteThemeList)
        /// </summary>
        public static readonly string PhpDeleteThemeList = UrlDbSarvBelmeniaPhp + "deleteThemelist.php";

        /// <summary>
        /// アクセスURLを取得(UpdateProcessingDay)
        /// </summary>
        public static readonly string PhpUpdateProcessingDay = UrlDbSarvBelmeniaPhp + "updateProcessingday.php";

        /// <summary>
        /// アクセスURLを取得(GetProcessingDay)
        /// </summary>
        public static readonly string PhpGetProcessingDay = UrlDbSarvBelmeniaPhp + "getProcessingday.php";
    }
}
