/*
 * Common base of the classes that WmiQuery fills from WMI and that SystemInfoCollector writes as
 * device elements.
 */
public abstract class DetectorBase
{
}
