/// <summary>
/// Numbers every drill and routine consecutively from zero, so each value can serve as an index;
/// END comes last and equals 35, the count of the identifiers before it.
/// </summary>
public enum DrillID
{
    BBLungPass = 0,
    BBShoot,
    BCatch,
    BBat,
    VBBump,
    VBSet,
    VBServe,
    FBRunBackRun,
    FBQBPassing,
    Boxing,
    Running,
    IceSkating,
    TireDrillRun,
    BicycleTrack,
    FlyingRingRace,
    StepAerobics,
    BalBallDodge,
    BalPinball,
    Routine1,
    Routine2,
    Routine3,
    Routine4,
    Routine5,
    Routine6,
    Routine7,
    Routine8,
    Routine9,
    Routine10,
    Routine11,
    Routine12,
    Routine13,
    Routine14,
    Routine15,
    Routine16,
    Routine17,
    END
}
