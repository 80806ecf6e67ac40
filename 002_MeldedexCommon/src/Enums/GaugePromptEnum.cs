/*
 * Gauge prompts: start and stop blowing, exhale harder or softer, and good.
 */
namespace Meldedex.Common.Enums;

public enum GaugePromptEnum
{
    StartBlowing,
    ExhaleHarder,
    ExhaleSofter,
    StopBlowing,
    Good,
    Goodjob,
}
