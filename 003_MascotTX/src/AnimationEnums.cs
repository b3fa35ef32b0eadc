namespace Mascot_TX
{
    /// <summary>
    /// The layer an animation plays on. The names are the keys of AnimationHelper's queues and
    /// the start of its cache keys ("Character_Stand").
    /// </summary>
    public enum AnimationLayer
    {
        Character = 0,
        Background,
        Foreground
    }

    /// <summary>
    /// Character actions. The names are folder, dll, cache and JSON key names
    /// (Action\&lt;Name&gt;\, Action\Image_Dll\&lt;Name&gt;.dll, "Character_&lt;Name&gt;"), so they are
    /// spelled as the files use them. none (0) is the value of every unset group and maps to no
    /// package.
    /// </summary>
    public enum AnimationTag_Action
    {
        none = 0,

        #region Basic
        Appear,
        Disappear,
        HitTheWall_Left,
        HitTheWall_Right,
        Sit,
        Stand,
        Walk_Left,
        Walk_Right,
        #endregion

        #region Event
        Alarm,
        Charging,
        FullPower,
        LowPower,
        Hot,
        OClock,
        Play,
        #endregion

        #region Interactive
        Sit_Interactive,
        Bow,
        Cute,
        FallOver_L,
        FallOver_R,
        LookBack_L,
        LookBack_R,
        PattingHead_L,
        PattingHead_R,
        #endregion

        #region Random
        Ramen,
        Read,
        Tea,
        Dance,
        Stepping_Left,
        Stepping_Right,
        #endregion

        #region Festival
        NewYear_HappyNewYear,
        NewYear_Firecracker,
        NewYear_RedEnvelope,
        NewYear_DragonDance,
        LanternFestival_RiceBall,
        LanternFestival_Lantern,
        ChildrensDay_Title,
        ChildrensDay_NoTitle,
        LaborDay_Title,
        LaborDay_NoTitle,
        DragonBoat,
        Drumming,
        ChineseValentinesDay_Title,
        ChineseValentinesDay_NoTitle,
        MoonFestival_Title,
        MoonFestival_NoTitle,
        #endregion

        #region Simple mode
        Minimized,
        Minimized_Simple,
        Minimized_Revert,
        Minimized_Simple_Revert,
        Simple_Info,
        Simple_Info_Revert,
        #endregion

        #region Walk around
        WalkAround_Up,
        WalkAround_RU,
        WalkAround_Right,
        WalkAround_Right_Run,
        WalkAround_RD,
        WalkAround_Down,
        WalkAround_LD,
        WalkAround_Left,
        WalkAround_Left_Run,
        WalkAround_LU,
        #endregion

        #region Special
        CustomizedPath,
        StaticImage
        #endregion
    }

    /// <summary>
    /// Background animations. A name becomes the folder or dll name "&lt;Name&gt;_Background".
    /// </summary>
    public enum AnimationTag_Background
    {
        none = 0
    }

    /// <summary>
    /// Foreground animations.
    /// </summary>
    public enum AnimationTag_Foreground
    {
        none = 0
    }

    /// <summary>
    /// The posture the normal animation follows: Stand, Sit or walking around. None is the neutral
    /// value that ChangeCurrentAnimationType refuses.
    /// </summary>
    public enum AnimationTag_CurrentPosture
    {
        Stand = 0,
        Sit,
        WalkAround,
        None
    }

    /// <summary>
    /// Where the frames of an animation are read from: a package dll or an image folder.
    /// </summary>
    public enum ImageType
    {
        dll,
        image
    }

    /// <summary>
    /// The event a customise or dialog package belongs to. The names are the JSON keys of
    /// DialogContentConfig. None (0) is the key the JSON constructor of DialogContentPackage adds
    /// with no list, so it must not be a real event.
    /// </summary>
    public enum EventType
    {
        None = 0,
        Random,
        Random_Sit,
        Random_Stand
    }

    /// <summary>
    /// When a customise package applies. Always (0) is the default of a package built without
    /// dates.
    /// </summary>
    public enum TimeType
    {
        Always = 0,
        SpecifiedDate,
        CycleDate
    }
}
