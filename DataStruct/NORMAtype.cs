namespace DataStruct
{
    /// <summary>
    /// Norm attributes shown under a result item (ID_ATTR): the set upper (84) and lower (85)
    /// norm. The other two show nothing; their values stay apart from CommonData.iNormaParam,
    /// whose ids share the same switch.
    /// </summary>
    public enum NORMAtype
    {
        ldtm_1920 = 1,
        min_allowable = 2,
        single = 84,
        period = 85,
    }
}
