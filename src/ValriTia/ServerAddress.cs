namespace ValriTia
{
    public static class ServerAddress
    {
        public const string UrlDbServBelmenia = "http://dbserver.example/";
        public const string UrlDbSarvBelmeniaPhp = "http://dbserver.example/Program/php/";

        /// <summary>
        /// アクセスURLを取得(InsertThemeList)
        /// </summary>
        public const string PhpInsertThemeList = UrlDbSarvBelmeniaPhp + "insertThemelist.php";

        /// <summary>
        /// アクセスURLを取得(UpdateThemeListErr)
        /// </summary>
        public const string PhpUpdateThemeListErr = UrlDbSarvBelmeniaPhp + "updateThemelistErr.php";

        /// <summary>
        /// アクセスURLを取得(GetThemeList)
        /// </summary>
        public const string PhpGetThemeList = UrlDbSarvBelmeniaPhp + "getThemelist.php";

        /// <summary>
        /// アクセスURLを取得(DeleteThemeList)
        /// </summary>
        public const string PhpDeleteThemeList = UrlDbSarvBelmeniaPhp + "deleteThemelist.php";

        /// <summary>
        /// アクセスURLを取得(UpdateProcessingDay)
        /// </summary>
        public const string PhpUpdateProcessingDay = UrlDbSarvBelmeniaPhp + "updateProcessingday.php";

        /// <summary>
        /// アクセスURLを取得(GetProcessingDay)
        /// </summary>
        public const string PhpGetProcessingDay = UrlDbSarvBelmeniaPhp + "getProcessingday.php";
    }
}
