/*
 * Holds the server endpoint strings, each made once in the static constructor by appending a ptype
 * and action query to a shared base. It also holds the IsProductionMode flag that ConfigPath reads
 * to place the licenses path.
 */
namespace Prinovex.Model.Data
{
    public static class URL
    {
        /// <summary>
        /// Getter-only, so the value is fixed for the life of the process.
        /// </summary>
        public static bool IsProductionMode { get; } = true; //! release時にはtrueをセットすること。

        private static readonly string URLBase;

        public static readonly string Ping;

        public static readonly string Login;
        public static readonly string Regist;
        public static readonly string RegistForce;
        public static readonly string UnRegist;

        public static readonly string CountUp;
        public static readonly string GetVersion;
        public static readonly string GetLicenseAndSub;

        static URL()
        {
            // The base already ends with the query's question mark, so each endpoint below only
            // adds its name=value pairs.
            URLBase = @"https://api.service.example?";

            Ping                = URLBase + @"ptype=check&action=ping";
            Login               = URLBase + @"ptype=login&action=auth";
            Regist              = URLBase + @"ptype=login&action=registid";
            RegistForce         = URLBase + @"ptype=login&action=regist_force";
            UnRegist            = URLBase + @"ptype=login&action=releasehash";
            CountUp             = URLBase + @"ptype=count&action=countup";
            GetVersion          = URLBase + @"ptype=version&action=get";
            GetLicenseAndSub    = URLBase + @"ptype=license&action=get";
        }
    }
}
