/*
 * Formats stat lines as rich text: a label, a bold signed value and a newline. A zero value gives
 * an empty string.
 */
using System;

namespace landetor.Game {
    public class StatsUtil {
        public static String AddStatPercent(string stat, float value) {
            if (value > 0) {
                // 0.25 becomes "+25%". Negative values are negated so the minus sign is written
                // only once.
                return stat + "<b>+" + (value * 100) + "%</b>\n";
            }

            if (value < 0) {
                return stat + "<b>-" + (-value * 100) + "%</b>\n";
            }

            return String.Empty;
        }

        public static String AddStat(string stat, int value) {
            if (value > 0) {
                return stat + "<b>+" + value + "</b>\n";
            }

            if (value < 0) {
                return stat + "<b>-" + (-value) + "</b>\n";
            }

            return String.Empty;
        }

        public static String AddStat(string stat, string value) {
            return stat + "<b>" + value + "</b>\n";
        }
    }
}
