// How a newly built part appears, read from UnitMappingCfg.FitUpMode.
public enum EFitUpMode
{
    PosMove,
    CylinderQueue,
    Scale,
    ScaleY,
}
