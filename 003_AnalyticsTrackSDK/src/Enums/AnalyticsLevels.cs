/*
 * Severity level names for analytics entries, with further alternative spellings.
 */
namespace AnalyticsTrack.SDK.Enums;

public enum AnalyticsLevels
{
    INFO,
    DEBUG,
    WARNING,
    ERROR,
    FATAL,
    Error, Errore, Fatal, Critical, CRITICAL, critical, EXCEPTION, verbose, urgente
}
