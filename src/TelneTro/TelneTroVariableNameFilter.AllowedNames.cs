/*
 * Builds the whitelist of variable names the filter accepts by filling one HashSet in its
 * constructor. Most names are produced by joining fixed prefixes with entries from local string
 * arrays in nested loops, so each key is an exact string such as
 * weaponstats[mp_weapon_car].shotsfired. The set is created with the default string comparer, so a
 * lookup must match case, brackets and spacing exactly. The whole list is in place when the
 * constructor returns.
 */
using System.Collections.Generic;

namespace TelneTro
{
    public partial class TelneTroVariableNameFilter
    {
        public TelneTroVariableNameFilter()
        {
            // Add ignores a name that is already present, so a name listed by hand and also
            // produced by a later loop is stored once.
            m_allowedVariableNames = new System.Collections.Generic.HashSet<string>();

            // The literal text "null" is one of the four titan names, so keys like
            // timestats.astitan[null] are allowed. It is a string here, not a null reference.
            string[] titanTypes = { "null", "titan_atlas", "titan_ogre", "titan_stryder" };

            m_allowedVariableNames.Add("timestats.total");
            foreach (string titan in titanTypes)
                m_allowedVariableNames.Add("timestats.astitan[" + titan + "]");
            m_allowedVariableNames.Add("timestats.aspilot");
            m_allowedVariableNames.Add("timestats.astitantotal");
            m_allowedVariableNames.Add("timestats.dead");
            m_allowedVariableNames.Add("timestats.wallhanging");
            m_allowedVariableNames.Add("timestats.wallrunning");
            m_allowedVariableNames.Add("timestats.inair");

            m_allowedVariableNames.Add("distancestats.total");
            foreach (string titan in titanTypes)
                m_allowedVariableNames.Add("distancestats.astitan[" + titan + "]");
            m_allowedVariableNames.Add("distancestats.aspilot");
            m_allowedVariableNames.Add("distancestats.astitantotal");
            m_allowedVariableNames.Add("distancestats.wallrunning");
            m_allowedVariableNames.Add("distancestats.inair");
            m_allowedVariableNames.Add("distancestats.ziplining");
            m_allowedVariableNames.Add("distancestats.onfriendlytitan");
            m_allowedVariableNames.Add("distancestats.onenemytitan");

            // mp_ability_heal and mp_titanability_smoke are in none of the weapon arrays below, so
            // these lines are their only entries. The other hand-listed weapon-kill keys are also
            // produced by the weapon loop and end up stored once.
            m_allowedVariableNames.Add("weaponkillstats[mp_ability_heal].total");
            m_allowedVariableNames.Add("weaponkillstats[mp_weapon_defender].npctitans[titan_ogre]");
            m_allowedVariableNames.Add("weaponkillstats[mp_weapon_rocket_launcher].grunts");
            m_allowedVariableNames.Add("weaponkillstats[mp_titanweapon_rocket_launcher].titans[titan_atlas]");
            m_allowedVariableNames.Add("weaponkillstats[mp_ability_heal].titanstotal");
            m_allowedVariableNames.Add("weaponkillstats[mp_weapon_defender].npctitans[titan_stryder]");
            m_allowedVariableNames.Add("weaponkillstats[mp_titanability_smoke].marvins");
            m_allowedVariableNames.Add("weaponkillstats[mp_ability_heal].titans[titan_atlas]");

            m_allowedVariableNames.Add("kdratio_lifetime");
            m_allowedVariableNames.Add("kdratio_lifetime_pvp");
            // i runs from 0 to 9, giving kdratio_match[0] to kdratio_match[9] plus the same ten
            // kdratiopvp_match keys, 20 in all.
            for (int i = 0; i < 10; i++)
            {
                m_allowedVariableNames.Add("kdratio_match[" + i + "]");
                m_allowedVariableNames.Add("kdratiopvp_match[" + i + "]");
            }

            string[] killStats =
            {
                "total", "totalpilots", "totaltitans", "firststrikes", "ejectingpilots", "cloakedpilots",
                "wallrunningpilots", "wallhangingpilots", "whilecloaked", "whileejecting", "whilewallrunning",
                "whilewallhanging", "pilotexecution", "pilotexecutepilot", "pilotkickmelee", "pilotkickmeleepilot",
                "titanmelee", "titanmeleepilot", "titanstepcrush", "titanstepcrushpilot", "titanexocutionstryder",
                "titanexocutionatlas", "titanexocutionogre", "telnetrokill", "pettitankillsfollowmode",
                "pettitankillsguardmode"
            };
            // Adds one killstats.<name> key for each of the 26 entries above, for example
            // killstats.telnetrokill.
            foreach (string stat in killStats)
                m_allowedVariableNames.Add("killstats." + stat);
            m_allowedVariableNames.Add("deathstats.total");
            m_allowedVariableNames.Add("miscstats.rodeos");
            // The name is stored exactly as written, including the space, so only that spelling
            // matches.
            m_allowedVariableNames.Add("var counter");
            m_allowedVariableNames.Add("previouslyinitialized");
            // Only the three named titans are listed here, so unlike timestats,
            // killstats.astitan[null] is not allowed.
            m_allowedVariableNames.Add("killstats.astitan[titan_atlas]");
            m_allowedVariableNames.Add("killstats.astitan[titan_ogre]");
            m_allowedVariableNames.Add("killstats.astitan[titan_stryder]");
            m_allowedVariableNames.Add("killstats.aspilot");
            m_allowedVariableNames.Add("killstats.rodeo_total");

            string[] maps =
            {
                "mp_box", "mp_test_engagement_range", "mp_airbase", "mp_angel_city", "mp_boneyard", "mp_colony",
                "mp_corporate", "mp_fracture", "mp_lagoon", "mp_nexus", "mp_o2", "mp_outpost_207", "mp_overlook",
                "mp_relic", "mp_rise", "mp_smugglers_cove", "mp_training_ground"
            };
            string[] mapStats = { "gamesjoined", "gamescompleted", "gameswon", "gameslost", "topplayeronteam", "top3onteam", "hoursplayed" };
            string[] gameModes = { "tdm", "cp", "at", "ctf", "lts" };
            // Allows 17 maps times 7 stats times 5 modes, which is 595 keys. For example, map
            // mp_o2, stat gameswon and mode ctf give mapstats[mp_o2].gameswon[ctf].
            foreach (string map in maps)
                foreach (string stat in mapStats)
                    foreach (string mode in gameModes)
                        m_allowedVariableNames.Add("mapstats[" + map + "]." + stat + "[" + mode + "]");

            string[] weaponStats = { "hoursused", "hoursequipped", "shotsfired", "shotshit", "headshots", "crithits" };

            string[] weapons =
            {
                "mp_weapon_rocket_launcher", "mp_weapon_autopistol", "mp_weapon_car", "mp_weapon_defender",
                "mp_weapon_dmr", "mp_weapon_g2", "mp_weapon_hemlok", "mp_weapon_lmg", "mp_weapon_mgl",
                "mp_weapon_rspn101", "mp_weapon_semipistol", "mp_weapon_r97", "mp_weapon_shotgun",
                "mp_weapon_sniper", "mp_weapon_smart_pistol", "mp_weapon_smr", "mp_weapon_wingman",
                "mp_titanweapon_40mm", "mp_titanweapon_arc_cannon", "mp_titanweapon_rocket_launcher",
                "mp_titanweapon_sniper", "mp_titanweapon_triple_threat", "mp_titanweapon_xo16"
            };
            string[] weaponKillStats = { "total", "pilots", "spectres", "marvins", "grunts", "titanstotal" };
            // Each of the 23 weapons gets 6 weaponstats keys, 6 weaponkillstats keys, 4
            // titans[...] keys and 4 npctitans[...] keys. That is 20 keys per weapon and 460 in
            // all.
            foreach (string weapon in weapons)
            {
                foreach (string stat in weaponStats)
                    m_allowedVariableNames.Add("weaponstats[" + weapon + "]." + stat);
                foreach (string stat in weaponKillStats)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "]." + stat);
                foreach (string titan in titanTypes)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "].titans[" + titan + "]");
                foreach (string titan in titanTypes)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "].npctitans[" + titan + "]");
            }

            string[] offhandWeapons =
            {
                "mp_weapon_frag_grenade", "mp_weapon_grenade_emp", "mp_weapon_satchel", "mp_weapon_proximity_mine",
                "mp_titanweapon_dumbfire_rockets", "mp_titanweapon_shoulder_rockets",
                "mp_titanweapon_homing_rockets", "mp_titanweapon_salvo_rockets"
            };
            // This list contains ejecting_pilots, which weaponKillStats lacks. So
            // weaponkillstats[mp_weapon_frag_grenade].ejecting_pilots is allowed, but the same
            // stat for a main weapon is not.
            string[] offhandKillStats = { "total", "pilots", "ejecting_pilots", "spectres", "marvins", "grunts", "titanstotal" };
            // The offhand weapons share the six weaponStats entries, giving 8 times 6, or 48,
            // weaponstats keys.
            foreach (string weapon in offhandWeapons)
                foreach (string stat in weaponStats)
                    m_allowedVariableNames.Add("weaponstats[" + weapon + "]." + stat);
            // Each offhand weapon gets 7 kill-stat keys plus 4 titans and 4 npctitans keys, 15
            // each and 120 in all.
            foreach (string weapon in offhandWeapons)
            {
                foreach (string stat in offhandKillStats)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "]." + stat);
                foreach (string titan in titanTypes)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "].titans[" + titan + "]");
                foreach (string titan in titanTypes)
                    m_allowedVariableNames.Add("weaponkillstats[" + weapon + "].npctitans[" + titan + "]");
            }

            string[] miscStats =
            {
                "telnetros", "rodeos", "timesejected", "burncardsearned", "burncardsspent", "spectreleeches",
                "evacsattempted", "evacssurvived", "flagscaptured", "flagsreturned"
            };
            foreach (string stat in miscStats)
                m_allowedVariableNames.Add("miscstats." + stat);

            m_allowedVariableNames.Add("savedscoreboarddata.gamemode");
            m_allowedVariableNames.Add("savedscoreboarddata.map");
            m_allowedVariableNames.Add("savedscoreboarddata.playerteam");
            m_allowedVariableNames.Add("savedscoreboarddata.numplayersimc");
            m_allowedVariableNames.Add("savedscoreboarddata.numplayersmcor");
            m_allowedVariableNames.Add("savedscoreboarddata.scoreimc");
            m_allowedVariableNames.Add("savedscoreboarddata.scoremcor");
            string[] teams = { "imc", "mcor" };
            string[] playerFields =
            {
                "name", "xuid", "level", "gen", "score_assault", "score_defense", "score_kills", "score_deaths",
                "score_titankills", "score_npckills", "score_assists"
            };
            // Player slots are 0 to 5 for each team, giving 2 times 6 times 11, or 132, keys such
            // as savedscoreboarddata.playersimc[5].xuid. A seventh slot such as playersmcor[6] is
            // not allowed.
            foreach (string team in teams)
                for (int i = 0; i < 6; i++)
                    foreach (string field in playerFields)
                        m_allowedVariableNames.Add("savedscoreboarddata.players" + team + "[" + i + "]." + field);

            m_allowedVariableNames.Add("previousxp");
            m_allowedVariableNames.Add("xp");
            for (int i = 0; i < 48; i++)
                m_allowedVariableNames.Add("xp_match[" + i + "]");
            for (int i = 0; i < 48; i++)
                m_allowedVariableNames.Add("xp_match_count[" + i + "]");
            m_allowedVariableNames.Add("gen");
            // The team name is joined to the prefix with no separator, giving
            // campaignmapfinishedimc[0] through campaignmapfinishedmcor[8], nine per team and 18
            // in all.
            foreach (string team in teams)
                for (int i = 0; i < 9; i++)
                    m_allowedVariableNames.Add("campaignmapfinished" + team + "[" + i + "]");
        }
    }
}
