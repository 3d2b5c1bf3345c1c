/*
 * Defines a table of named integer identifiers. Every member is a public static int field holding
 * its own number, from 5001 up to 7851, grouped by comments into blocks whose names belong
 * together. Values strictly increase in declaration order, so no two fields share a value, but
 * some stretches of numbers are held by no field. Nothing here computes or looks anything up; the
 * only state is these fields, visible to all code in the assembly because the class is internal.
 * The using static import lets this file name the fields without the IDS prefix.
 */
using SelviZa.CloudWorx;
using System;
using static SelviZa.CloudWorx.IDS;

namespace SelviZa.CloudWorx
{
  // IDS message string ID management
  internal class IDS
  {
    /// <summary>
    /// The constructor is empty and the class has no instance fields, so an IDS object carries no
    /// data. Every value is reached through the type, for example IDS.UnitsM, and creating an
    /// instance neither sets nor changes any of them.
    /// </summary>
    public IDS() { }

    // units
    public static int UnitNameList = 5001;
    /// <summary>
    /// These are static fields, not const or readonly. Each value is read from the field at run
    /// time, and any code in the assembly may assign a new one. For the same reason they cannot
    /// appear where C# demands a constant, such as a case label, an attribute argument or a default
    /// parameter value. The units block is 20 contiguous values, 5001 to 5020: four list entries,
    /// thirteen Units entries and three Angles entries.
    /// </summary>
    public static int UnitAbbrList = 5002;
    public static int AngleNameList = 5003;
    public static int AngleAbbrList = 5004;
    /// <summary>
    /// Within the thirteen Units entries, the value is 5005 plus the entry's zero-based position in
    /// the run. UnitsFT is fifth, so it holds 5005 + 4 = 5009, and UnitsUSER is thirteenth, so it
    /// holds 5017. The run has no spare value, so renumbering to fit one more entry would reach
    /// AnglesDEG at 5018.
    /// </summary>
    public static int UnitsM = 5005;
    public static int UnitsMM = 5006;
    public static int UnitsCM = 5007;
    public static int UnitsIN = 5008;
    public static int UnitsFT = 5009;
    public static int UnitsYD = 5010;
    /// <summary>
    /// UnitsINUS, UnitsFTUS and UnitsYDUS each sit exactly 3 above their counterparts: 5008 to
    /// 5011, 5009 to 5012 and 5010 to 5013. UnitsMIUS at 5016 sits only 1 above UnitsMI at 5015, so
    /// no single offset links every paired entry.
    /// </summary>
    public static int UnitsINUS = 5011;
    public static int UnitsFTUS = 5012;
    public static int UnitsYDUS = 5013;
    public static int UnitsKM = 5014;
    public static int UnitsMI = 5015;
    public static int UnitsMIUS = 5016;
    public static int UnitsUSER = 5017;
    /// <summary>
    /// The three angle entries take 5018, 5019 and 5020, right after UnitsUSER. No field in this
    /// class holds 5021 to 5030, and the next block begins at Version with 5031.
    /// </summary>
    public static int AnglesDEG = 5018;
    public static int AnglesRAD = 5019;
    public static int AnglesGON = 5020;

    // about dialog
    public static int Version = 5031;
    /// <summary>
    /// This block starts at 5031 and holds nine consecutive values through ReportToMaker at 5039.
    /// It then jumps to LicNotValid at 5076 and resumes with eleven consecutive values, from
    /// LicExpireSoonFmt at 5083 to FailInitSession at 5093.
    /// </summary>
    public static int VersionBeta = 5032;
    public static int VersionBasic = 5033;
    public static int VersionBasicBeta = 5034;
    public static int AboutFmt = 5035;
    public static int BuildFmt = 5036;
    public static int Copyright = 5037;
    public static int ContactSupport = 5038;
    public static int ReportToMaker = 5039;
    /// <summary>
    /// No field in this class holds any of the 36 values from 5040 to 5075, nor 5077 to 5082.
    /// LicNotValid at 5076 therefore stands alone between the two runs of this block.
    /// </summary>
    public static int LicNotValid = 5076;
    public static int LicExpireSoonFmt = 5083;
    /// <summary>
    /// PasswordsNotMatch through PasswordSetFail take 5084 to 5087 in a row, directly after
    /// LicExpireSoonFmt, inside the run that ends at 5093.
    /// </summary>
    public static int PasswordsNotMatch = 5084;
    public static int PasswordUseAlnum = 5085;
    public static int PasswordNoChange = 5086;
    public static int PasswordSetFail = 5087;
    public static int DefectReportedFmt = 5088;
    public static int FailConnectServer = 5089;
    public static int LicFoundNoUsage = 5090;
    public static int LicFloatLicInUse = 5091;
    public static int LicLicAvailFloatFmt = 5092;
    public static int FailInitSession = 5093;

    // misc button
    public static int DontAgainBtn = 5101;
    /// <summary>
    /// The button block runs without a break from 5101 to 5139, 39 fields. DialogTitle at 5110 lies
    /// inside it although its name lacks the Btn ending, so a field's block follows its value and
    /// label comment, not its name ending.
    /// </summary>
    public static int AbortBtn = 5102;
    public static int OKBtn = 5103;
    public static int CancelBtn = 5104;
    public static int IgnoreBtn = 5105;
    public static int RetryBtn = 5106;
    public static int YesBtn = 5107;
    /// <summary>
    /// YesBtn at 5107 and NoBtn at 5108 are separate from Yes and No in the next block, at 5240 and
    /// 5241. The two pairs never share a value, so picking one name over the other yields a
    /// different number.
    /// </summary>
    public static int NoBtn = 5108;
    public static int CopyBtn = 5109;
    public static int DialogTitle = 5110;
    public static int RollDownBtn = 5111;
    public static int RollUpBtn = 5112;
    public static int PickPointsBtn = 5113;
    public static int FenceBtn = 5114;
    public static int PickPipesBtn = 5115;
    public static int OptimizeBtn = 5116;
    public static int PcSizePerformBtn = 5117;
    public static int RemoveTempObjBtn = 5118;
    public static int CompressNormalsBtn = 5119;
    public static int CreateViewBtn = 5120;
    public static int CreateShortcutBtn = 5121;
    public static int ServersDotBtn = 5122;
    public static int DatabasesDotBtn = 5123;
    public static int DeleteBtn = 5124;
    public static int ImportDotBtn = 5125;
    public static int CreateBtn = 5126;
    public static int ProjectBtn = 5127;
    public static int RegistrationBtn = 5128;
    public static int ModelSpaceBtn = 5129;
    public static int ScanWorldBtn = 5130;
    public static int ShortcutBtn = 5131;
    public static int RenameBtn = 5132;
    public static int ContinueBtn = 5133;
    public static int MoreInfoBtn = 5134;
    public static int CompressPCBtn = 5135;
    public static int PropertiesDotBtn = 5136;
    public static int ModifyDotBtn = 5137;
    public static int AlignViewBtn = 5138;
    public static int ShowBtn = 5139;

    // messages
    public static int Information = 5201;
    /// <summary>
    /// The messages block is the largest here, with 130 fields. Information through Circle take
    /// 5201 to 5215, no field holds 5216 or 5217, and Deg through PogPointsOnGrid fill 5218 to 5332
    /// without a break.
    /// </summary>
    public static int About = 5202;
    public static int Warning = 5203;
    public static int Question = 5204;
    public static int Error = 5205;
    public static int Blue = 5206;
    public static int Cyan = 5207;
    public static int Green = 5208;
    public static int Magenta = 5209;
    public static int Red = 5210;
    public static int White = 5211;
    public static int Yellow = 5212;
    public static int Inside = 5213;
    public static int Aligned = 5214;
    public static int Circle = 5215;
    /// <summary>
    /// Deg resumes the run at 5218 after the two values this class skips. From here to the end of
    /// the block, a field's value is 5218 plus its offset from Deg; for example Type, two fields
    /// further, holds 5220.
    /// </summary>
    public static int Deg = 5218;
    public static int Cutplane = 5219;
    public static int Type = 5220;
    public static int Thickness = 5221;
    public static int Show = 5222;
    public static int ModelSpace = 5223;
    public static int View = 5224;
    public static int Server = 5225;
    public static int Database = 5226;
    /// <summary>
    /// C# names are case-sensitive, so On at 5227 is a different field from on at 5321, and off at
    /// 5322 is its own field too. Matching names without regard to case would merge two distinct
    /// values.
    /// </summary>
    public static int On = 5227;
    public static int Operation = 5228;
    public static int InOut = 5229;
    public static int Fencetype = 5230;
    public static int State = 5231;
    public static int Hide = 5232;
    public static int Outside = 5233;
    public static int Polygon = 5234;
    public static int Rectangle = 5235;
    public static int License = 5236;
    public static int Available = 5237;
    public static int Floating = 5238;
    public static int Use = 5239;
    public static int Yes = 5240;
    public static int No = 5241;
    public static int NA = 5242;
    public static int ComputerName = 5243;
    public static int UserAccount = 5244;
    public static int Scan = 5245;
    public static int ColsRows = 5246;
    public static int Scanners = 5247;
    public static int Scans = 5248;
    public static int SWName = 5249;
    public static int MakeModel = 5250;
    public static int Position = 5251;
    public static int FOV = 5252;
    public static int FOVColor = 5253;
    public static int Points = 5254;
    public static int Name = 5255;
    /// <summary>
    /// XSection, YSection and ZSection take 5256 to 5258, and XSlice, YSlice and ZSlice take 5259
    /// to 5261. Each slice entry is therefore its section counterpart plus 3.
    /// </summary>
    public static int XSection = 5256;
    public static int YSection = 5257;
    public static int ZSection = 5258;
    public static int XSlice = 5259;
    public static int YSlice = 5260;
    public static int ZSlice = 5261;
    public static int ConnectPipes = 5262;
    public static int ScanSp = 5263;
    public static int UnifiedSp = 5264;
    public static int UnifiedClouds = 5265;
    public static int Pick = 5266;
    public static int Color = 5267;
    public static int ColorVal = 5268;
    /// <summary>
    /// X, Y and Z hold 5269, 5270 and 5271. They are separate from XAxis, YAxis and ZAxis at 7846
    /// to 7848 near the end of the class.
    /// </summary>
    public static int X = 5269;
    public static int Y = 5270;
    public static int Z = 5271;
    /// <summary>
    /// BOX_W, BOX_H and BOX_D follow at 5272 to 5274. As with every field here, only the
    /// initializer on its own line ties a name to its number, so renaming a field keeps its value.
    /// </summary>
    public static int BOX_W = 5272;
    public static int BOX_H = 5273;
    public static int BOX_D = 5274;
    public static int NoOverride = 5275;
    public static int IntensityMapping = 5276;
    public static int TrueColor = 5277;
    public static int Appearance = 5278;
    public static int Grayscale = 5279;
    public static int MultiHue = 5280;
    public static int ScaledRed = 5281;
    public static int ScaledGreen = 5282;
    public static int ScaledBlue = 5283;
    public static int Unified = 5284;
    public static int DefaultC = 5285;
    public static int SectionView = 5286;
    public static int Slice = 5287;
    /// <summary>
    /// Never, WhenSliced and Always take 5288, 5289 and 5290 in that order. HideInside,
    /// RestoreInside, HideOutside and RestoreOutside follow at 5291 to 5294.
    /// </summary>
    public static int Never = 5288;
    public static int WhenSliced = 5289;
    public static int Always = 5290;
    public static int HideInside = 5291;
    public static int RestoreInside = 5292;
    public static int HideOutside = 5293;
    public static int RestoreOutside = 5294;
    public static int AddMultiDatabase = 5295;
    public static int CreateSelectDb = 5296;
    public static int CycloneDb = 5297;
    public static int ProcessingDotSp = 5298;
    public static int CancelOperationQ = 5299;
    public static int Databases = 5300;
    public static int Servers = 5301;
    public static int UnsharedSuffix = 5302;
    public static int ElevationMapping = 5303;
    public static int DistanceMapping = 5304;
    public static int GeomaticBGBrO = 5305;
    public static int GeomaticBrGW = 5306;
    public static int GeomaticBGYBrPW = 5307;
    public static int UndefinedDash = 5308;
    public static int Enable = 5309;
    public static int Inverse = 5310;
    public static int DoNotShow = 5311;
    public static int ShowInterfering = 5312;
    public static int ShowNonInterfering = 5313;
    public static int Index = 5314;
    public static int Center = 5315;
    public static int Size = 5316;
    public static int NumPoints = 5317;
    public static int LoadControl = 5318;
    public static int PickVisible = 5319;
    public static int CloudDisplay = 5320;
    /// <summary>
    /// on and off at 5321 and 5322 differ only in letter case from On at 5227. This lower-case pair
    /// sits 94 values after On, after CloudDisplay at 5320.
    /// </summary>
    public static int on = 5321;
    public static int off = 5322;
    public static int SmartClosest = 5323;
    public static int SmartHighest = 5324;
    public static int SmartLowest = 5325;
    public static int SmartGround = 5326;
    public static int SmartLineStrip = 5327;
    public static int SmartCurb = 5328;
    /// <summary>
    /// The four Pog entries at 5329 to 5332 end the messages block. No field in this class holds
    /// 5333 to 5400, and the next block starts at 5401.
    /// </summary>
    public static int PogPoints = 5329;
    public static int PogCogoPoints = 5330;
    public static int PogWorkPlaneGrid = 5331;
    public static int PogPointsOnGrid = 5332;

    // spr
    public static int SPRGetVersionFail = 5401;
    /// <summary>
    /// The spr block has seven consecutive values, 5401 to 5407, from SPRGetVersionFail to
    /// CantConnectSPRView. Nothing in this class holds 5408 to 5500.
    /// </summary>
    public static int SPRNotAvailable = 5402;
    public static int SPRAdviseFailFmt = 5403;
    public static int CantInitCycloneSvc = 5404;
    public static int CantStartCycloneSvc = 5405;
    public static int CantInitCycloneOp = 5406;
    public static int CantConnectSPRView = 5407;

    // project management
    public static int CycloneKilled = 5501;
    /// <summary>
    /// This block opens with twelve consecutive values, from CycloneKilled at 5501 through PointFmt
    /// at 5512, then skips 5513 and 5514. It then runs without a break from KwHeight at 5515 to
    /// BadIntsRangeFmt at 5660, 146 more, for 158 fields in all.
    /// </summary>
    public static int CycloneBroken = 5502;
    public static int SelectObject = 5503;
    public static int ConfigureDatabases = 5504;
    public static int PointCloudExtent = 5505;
    public static int FirstCornerFmt = 5506;
    public static int SecondCornerFmt = 5507;
    public static int SizeFmt = 5508;
    public static int DiameterFmt = 5509;
    public static int LengthFmt = 5510;
    public static int StdDeviationmFmt = 5511;
    public static int PointFmt = 5512;
    /// <summary>
    /// KwHeight resumes after the two skipped values. Between it and BadIntsRangeFmt, each value is
    /// 5515 plus the offset from KwHeight; LimitBoxInfo, 36 fields on, holds 5551.
    /// </summary>
    public static int KwHeight = 5515;
    public static int ThirdCornerHeightCn = 5516;
    public static int BoxHeightCn = 5517;
    public static int KwRectPolyCir = 5518;
    public static int RF1stCornerCn = 5519;
    public static int OppositeCornerCn = 5520;
    public static int PickCloudPointCn = 5521;
    public static int CFCenterPointCn = 5522;
    public static int PointOnCircleCn = 5523;
    public static int PF1stVertexCn = 5524;
    public static int KwUndo = 5525;
    public static int NextVertexUndoCn = 5526;
    public static int SnapGridSpacingFmt = 5527;
    public static int SnapAndGrid = 5528;
    public static int PolarTrackingIncFmt = 5529;
    public static int PolarTracking = 5530;
    public static int ScannerPositionFmt = 5531;
    public static int ScannerDirectionFmt = 5532;
    /// <summary>
    /// CheckingIntfDot, CreatingIntfSetDot, LoadingIntfSetDot and IntfChkInProgDot at 5533 to 5536
    /// resemble CreatingIntfSetsDot, LoadingIntfSetsDot and IntfCheckInProgDot at 5708 to 5710. The
    /// two groups are separate fields with separate values, so a near-identical name gives a
    /// different number.
    /// </summary>
    public static int CheckingIntfDot = 5533;
    public static int CreatingIntfSetDot = 5534;
    public static int LoadingIntfSetDot = 5535;
    public static int IntfChkInProgDot = 5536;
    public static int NumPtsTestedFmt = 5537;
    public static int NumInRangeFmt = 5538;
    public static int NumOutRangeFmt = 5539;
    public static int NoGeometryForIntf = 5540;
    public static int NameFmt = 5541;
    public static int ObjectInfo = 5542;
    public static int Axis1Fmt = 5543;
    public static int Axis2Fmt = 5544;
    public static int WidthFmt = 5545;
    public static int HeightFmt = 5546;
    public static int DepthFmt = 5547;
    public static int CornerFmt = 5548;
    public static int MetaInfoCn = 5549;
    public static int LimitBoxNotSaved = 5550;
    public static int LimitBoxInfo = 5551;
    public static int ExceptionVDraw = 5552;
    public static int ExceptionWDraw = 5553;
    public static int MoreFmt = 5554;
    public static int CloudSummaryFmt = 5555;
    public static int LoadingPSInfoDot = 5556;
    public static int ReadingPBDot = 5557;
    public static int LoadingPointsDot = 5558;
    public static int SuffixCurrent = 5559;
    public static int SelectMSView = 5560;
    public static int CmdHelpFail = 5561;
    public static int LoadingFmt = 5562;
    public static int Done = 5563;
    public static int OpenMSViewFirst = 5564;
    public static int MSVAlreadyOpen = 5565;
    public static int NoMSViewOpen = 5566;
    public static int NoLicense = 5567;
    public static int NotSupportInBasic = 5568;
    public static int NeedSelectScanner = 5569;
    public static int FailScannerInfo = 5570;
    public static int ScannerInfo = 5571;
    public static int SelCurveObjectsCn = 5572;
    public static int PickCurveObjects = 5573;
    public static int NeedCurveObjects = 5574;
    public static int SectionFitSuccess = 5575;
    public static int SectionFitFailed = 5576;
    public static int PCVisibility = 5577;
    public static int SelSectionPosCn = 5578;
    public static int EnterSectionOption = 5579;
    public static int KwXYZOff = 5580;
    public static int XYZAxisOffCn = 5581;
    public static int KwPosNeg = 5582;
    public static int PosNegClipOutCn = 5583;
    public static int FirstClipPlaneCn = 5584;
    public static int SecondClipPlaneCn = 5585;
    public static int EnterSliceOption = 5586;
    public static int KwNextPrevXYZOff = 5587;
    public static int NPXYZAxisOffCn = 5588;
    public static int EnterClipOption = 5589;
    public static int KwOnOffLbSecSlc = 5590;
    public static int OnOffLbSecSliceCn = 5591;
    public static int FailAlignNoSlice = 5592;
    public static int NotEnoughPoints = 5593;
    public static int FitPipeFailFmt = 5594;
    public static int FitPipeSuccFmt = 5595;
    /// <summary>
    /// FitPipeFailFmt 5594, FitPipeSuccFmt 5595 and FitPipeFail 5596 are three separate values. The
    /// patch entries repeat this layout at 5608 to 5610, 14 higher.
    /// </summary>
    public static int FitPipeFail = 5596;
    public static int FailHitCloudPoint = 5597;
    public static int GrowPipeSucc = 5598;
    public static int GrowPipeFail = 5599;
    public static int SelectFCClineFmt = 5600;
    public static int ExpectFCCline = 5601;
    public static int ObjectAlreadySel = 5602;
    public static int RadiusInconsistent = 5603;
    public static int Need2ToConnect = 5604;
    public static int FailedConnectFmt = 5605;
    public static int ConnectPipeSucc = 5606;
    public static int ConnectPipeFail = 5607;
    public static int FitPatchFailFmt = 5608;
    public static int FitPatchSuccFmt = 5609;
    public static int FitPatchFail = 5610;
    public static int GrowPatchSucc = 5611;
    public static int GrowPatchFail = 5612;
    public static int NoSliceActive = 5613;
    public static int EnterHideRgnOption = 5614;
    public static int KwMgrOffIOSiSo = 5615;
    public static int MgrOffIOSiSoCn = 5616;
    public static int CloudWorxWarning = 5617;
    public static int WarnCloseMSView = 5618;
    public static int FailOpenMsViewFmt = 5619;
    public static int MSViewNotExistOr = 5620;
    public static int MSViewOpenReadFmt = 5621;
    public static int NumPtsInViewVisFmt = 5622;
    public static int NoPtsInView = 5623;
    public static int PcDisplayOffFmt = 5624;
    public static int PcNoVisReasonFmt = 5625;
    public static int MSViewLockReadFmt = 5626;
    public static int MSViewNotLoadedFmt = 5627;
    public static int FailRefRepeatView = 5628;
    public static int FailRefMasterView = 5629;
    public static int FailRefView = 5630;
    public static int WarnPurge = 5631;
    public static int PurgeSucc = 5632;
    public static int PurgeFindNothing = 5633;
    public static int MaxLoadFmt = 5634;
    public static int PtInUcsFmt = 5635;
    public static int PtInWcsFmt = 5636;
    public static int PickingInfo = 5637;
    public static int PositionFmt = 5638;
    public static int TotalPointsFmt = 5639;
    public static int MaxRowColFmt = 5640;
    public static int FailGetPcInfo = 5641;
    public static int PointCloudInfo = 5642;
    public static int MsInfoServerFmt = 5643;
    public static int MsInfoDbFmt = 5644;
    public static int MsInfoNameFmt = 5645;
    public static int MsInfoPathFmt = 5646;
    public static int FailGetMsInfo = 5647;
    public static int CloudLoadMetrics = 5648;
    public static int PcTotalVisFmt = 5649;
    public static int PtsTotalVisFmt = 5650;
    public static int NumBlockLoadedFmt = 5651;
    public static int PtsVisLoadedFmt = 5652;
    public static int PtsSubsumedFmt = 5653;
    /// <summary>
    /// WarnNeedRecover1 to WarnNeedRecover3 take 5654 to 5656, so each name's trailing digit is its
    /// offset from 5653 (5653 + 3 = 5656). WarnClwx10Data1 and WarnClwx10Data2 at 5658 and 5659 are
    /// split from them by Clwx20DataFound at 5657.
    /// </summary>
    public static int WarnNeedRecover1 = 5654;
    public static int WarnNeedRecover2 = 5655;
    public static int WarnNeedRecover3 = 5656;
    public static int Clwx20DataFound = 5657;
    public static int WarnClwx10Data1 = 5658;
    public static int WarnClwx10Data2 = 5659;
    /// <summary>
    /// BadIntsRangeFmt at 5660 closes the block. No field here holds 5661 to 5700; InvalidIntsRange
    /// at 5715 is a separate value despite the similar name.
    /// </summary>
    public static int BadIntsRangeFmt = 5660;

    // project
    public static int CancellingWaitDot = 5701;
    /// <summary>
    /// The project block is 25 consecutive values, from CancellingWaitDot at 5701 to NormalFmt at
    /// 5725.
    /// </summary>
    public static int LodReduced = 5702;
    public static int LoadingPointsLodDot = 5703;
    public static int PrepareSwExplDot = 5704;
    public static int PrepareLoadingDot = 5705;
    public static int EnterRegenFactorFmt = 5706;
    public static int InvalidRegenFactor = 5707;
    public static int CreatingIntfSetsDot = 5708;
    public static int LoadingIntfSetsDot = 5709;
    public static int IntfCheckInProgDot = 5710;
    public static int CantDelActiveCP = 5711;
    public static int CantDelLockCP = 5712;
    public static int AlreadyHaveShortcut = 5713;
    public static int FailDelSelectionx = 5714;
    public static int InvalidIntsRange = 5715;
    public static int CutPlaneInfo = 5716;
    public static int CutPlaneParams = 5717;
    public static int OriginFmt = 5718;
    /// <summary>
    /// The six Normal…Dir entries take 5719 to 5724 in the order X, Y, Z, then X, Y, Z again. The
    /// second entry for an axis is therefore the first plus 3; for example NormalYPDir is 5720 and
    /// NormalYNDir is 5723.
    /// </summary>
    public static int NormalXPDir = 5719;
    public static int NormalYPDir = 5720;
    public static int NormalZPDir = 5721;
    public static int NormalXNDir = 5722;
    public static int NormalYNDir = 5723;
    public static int NormalZNDir = 5724;
    public static int NormalFmt = 5725;

    // flange manager
    public static int FitFlange = 5741;
    /// <summary>
    /// FitFlange at 5741 starts this block, and no field here holds 5726 to 5740. The block runs
    /// without a break through AxialOffsetCn at 5763, 23 fields.
    /// </summary>
    public static int PickNeighborPipePoint = 5742;
    public static int PickFlangePoint = 5743;
    public static int PickFlangePointToGrow = 5744;
    /// <summary>
    /// PickFlangePoint1 to PickFlangePoint3 hold 5745 to 5747, so adding 5744 to the trailing digit
    /// gives the value. PickFlangePointToGrow at 5744 sits directly before them.
    /// </summary>
    public static int PickFlangePoint1 = 5745;
    public static int PickFlangePoint2 = 5746;
    public static int PickFlangePoint3 = 5747;
    public static int GrowFlangeFail = 5748;
    public static int GrowFlangeSucc = 5749;
    public static int KwFlangeMethod = 5750;
    public static int FlangeMethodCn = 5751;
    public static int KwFlangeOffset = 5752;
    public static int FlangeOffset = 5753;
    public static int EnterFlangeAddOffsetFmt = 5754;
    public static int OptPipeAndFlangePoint = 5755;
    public static int OptFlangePointViewX = 5756;
    public static int OptFlangePointViewY = 5757;
    public static int OptFlangePointX = 5758;
    public static int OptFlangePointY = 5759;
    public static int OptFlangePointZ = 5760;
    public static int Opt2FlangePoints = 5761;
    public static int Opt3FlangePoints = 5762;
    public static int AxialOffsetCn = 5763;

    // color manager
    public static int KwColorMode = 5764;
    /// <summary>
    /// The color manager comment starts a new group but not a new range. KwColorMode takes 5764,
    /// one after AxialOffsetCn, so the flange and color entries form one unbroken run from 5741 to
    /// 5768. Kw entries come first in adjacent pairs: KwColorMode 5764 with ColorModeCn 5765, and
    /// KwPointSpacing 5766 with PointSpacingCn 5767.
    /// </summary>
    public static int ColorModeCn = 5765;
    public static int KwPointSpacing = 5766;
    public static int PointSpacingCn = 5767;
    public static int EnterMinPointSpacingFmt = 5768;

    /// <summary>
    /// This unlabeled group starts at 5781; no field holds 5769 to 5780. It runs unbroken to
    /// PointsInterferedFmt at 5805, 25 fields.
    /// </summary>
    public static int LimitBoxParams = 5781;
    public static int DirXFmt = 5782;
    public static int DirYFmt = 5783;
    public static int ObjNotSavedYet = 5784;
    public static int NeedSelScanner = 5785;
    public static int SectionPlaneCn = 5786;
    public static int SliceFromPlaneCn = 5787;
    public static int SliceToPlaneCn = 5788;
    public static int FirstCornerVwCn = 5789;
    public static int OtherCornerVwCn = 5790;
    public static int FirstViewDepthCn = 5791;
    public static int OtherViewDepthCn = 5792;
    /// <summary>
    /// FirstCornerVwCn and OtherCornerVwCn take 5789 and 5790, and FirstCornerCn and OtherCornerCn
    /// take 5793 and 5794, with the two ViewDepth entries between them. Each pair is 4 apart, and
    /// both are separate from FirstCornerFmt at 5506.
    /// </summary>
    public static int FirstCornerCn = 5793;
    public static int OtherCornerCn = 5794;
    public static int PolygonVtxCn = 5795;
    public static int CenterCn = 5796;
    public static int PointOnCirCn = 5797;
    public static int ModelSpaceInfo = 5798;
    public static int IntensityAtPickFmt = 5799;
    public static int ColorAtPickFmt = 5800;
    public static int MaxRCFmt = 5801;
    public static int PointCloudInfoCn = 5802;
    public static int NoPcPick = 5803;
    public static int PickOnPcDisabled = 5804;
    public static int PointsInterferedFmt = 5805;

    // clash manager
    public static int ClashID = 5820;
    /// <summary>
    /// The clash block has three runs: ClashID through ClashCenter at 5820 to 5824, ClashSize
    /// through ClashMissing at 5826 to 5846, and ClashProcess through CustomizeColumns at 5850 to
    /// 5860. That makes 37 fields in all; no field holds 5825 or 5847 to 5849.
    /// </summary>
    public static int ClashObjectType = 5821;
    public static int ClashProcessState = 5822;
    public static int ClashType = 5823;
    public static int ClashCenter = 5824;
    /// <summary>
    /// From ClashSize onward, counting fields from ClashID no longer gives the value. ClashSize is
    /// the fifth field after ClashID but holds 5826, six above 5820.
    /// </summary>
    public static int ClashSize = 5826;
    public static int ClashNumPoints = 5827;
    public static int ClashComments = 5828;
    public static int ClashHide = 5829;
    public static int ClashCreator = 5830;
    public static int ClashCreationTime = 5831;
    public static int ClashModifier = 5832;
    public static int ClashModifiedTime = 5833;
    public static int ClashTag = 5834;
    /// <summary>
    /// ClashNew to ClashResolved take 5835 to 5839, ClashUnspecified, ClashSoft and ClashHard take
    /// 5840 to 5842, and ClashClear to ClashMissing take 5843 to 5846. These are separate from
    /// STATUS_NEW and the other upper-case clash names at 7300 and later.
    /// </summary>
    public static int ClashNew = 5835;
    public static int ClashActive = 5836;
    public static int ClashReviewed = 5837;
    public static int ClashApproved = 5838;
    public static int ClashResolved = 5839;
    public static int ClashUnspecified = 5840;
    public static int ClashSoft = 5841;
    public static int ClashHard = 5842;
    public static int ClashClear = 5843;
    public static int ClashClashing = 5844;
    public static int ClashCleared = 5845;
    public static int ClashMissing = 5846;
    /// <summary>
    /// ClashProcess resumes at 5850 after the three values 5847 to 5849, which no field takes.
    /// Columns, AutoSizeColumns and CustomizeColumns at 5858 to 5860 lack the Clash prefix but
    /// belong to this same run.
    /// </summary>
    public static int ClashProcess = 5850;
    public static int ClashVerify = 5851;
    public static int ClashDisplay = 5852;
    public static int ClashZoom = 5853;
    public static int ClashFind = 5854;
    public static int ClashInfo = 5855;
    public static int ClashFilter = 5856;
    public static int ClashSetting = 5857;
    public static int Columns = 5858;
    public static int AutoSizeColumns = 5859;
    public static int CustomizeColumns = 5860;

    /// <summary>
    /// DistanceFromPick through Direction fill 5880 to 5887. No field here holds 5861 to 5879 or
    /// 5888 to 5889, and the two Pce entries take 5890 and 5891.
    /// </summary>
    public static int DistanceFromPick = 5880;
    public static int SelectScanWorld = 5881;
    public static int SelectKeyPlan = 5882;
    public static int NoBubbleViewOpen = 5883;
    public static int NoBubbleViewToOpen = 5884;
    public static int NoKeyPlanToOpen = 5885;
    public static int MaxLoad3dFmt = 5886;
    public static int Direction = 5887;
    public static int PceCloudNotSupport = 5890;
    public static int PceLayerNotSupport = 5891;

    /// <summary>
    /// From ImportMSView at 5901 to FFInsuffPoint at 5947, the values never skip: 47 fields across
    /// groups separated only by blank lines. A blank line here does not mark a break in the
    /// numbers.
    /// </summary>
    public static int ImportMSView = 5901;
    public static int ImportMSViewAppend = 5902;
    public static int ExceptionSavePrjFmt2 = 5903;
    public static int ExceptionLoadPrjFmt2 = 5904;
    public static int FailImportMSView = 5905;

    /// <summary>
    /// Application at 5906 directly follows FailImportMSView at 5905, continuing the same run.
    /// </summary>
    public static int Application = 5906;
    public static int ColormapNotSupported = 5907;
    public static int NPointsDisplayed = 5908;
    public static int NPointsViewFrustum = 5909;
    public static int NPointsInSource = 5910;
    public static int NPointsDueClipped = 5911;
    public static int NPointsVisOff = 5912;
    public static int NPointsNotSupported = 5913;
    public static int NoClashGeometry = 5914;
    public static int CloseClashManager = 5915;
    public static int ClashVerifyDelete = 5916;
    public static int ClashNeedVerify = 5917;
    public static int FailExportClashFmt = 5918;

    /// <summary>
    /// CloudRegen at 5919 through RotationFmt at 5922 continue that unbroken run after the blank
    /// line; TransformationCn, TranslationFmt and RotationFmt take 5920 to 5922.
    /// </summary>
    public static int CloudRegen = 5919;
    public static int TransformationCn = 5920;
    public static int TranslationFmt = 5921;
    public static int RotationFmt = 5922;

    public static int OpenCloudWorxProject = 5923;
    public static int SaveCloudWorxProject = 5924;
    public static int CloudWorxProjectm = 5925;
    public static int SaveChangesToFmt = 5926;
    public static int SaveChanges = 5927;
    public static int PointSourceTotalFmt = 5928;
    public static int PointSourceFmt = 5929;
    public static int FailPointSourceInfo = 5930;
    public static int ManagePointSources = 5931;
    public static int PointSourceInfo = 5932;

    public static int DiscardChanges = 5933;
    public static int RegenClipChange = 5934;
    public static int ClipSchemeAdvanced = 5935;
    public static int ClipSchemeSingle = 5936;
    public static int OpenCoeFile = 5937;
    public static int SaveCoeFile = 5938;
    public static int CoeFileFilter = 5939;
    public static int SaveImageFile = 5940;
    public static int ImageFileFilter = 5941;
    public static int SwicthtoOrtho = 5942;
    public static int NoClashFound = 5943;
    public static int SavePdfFile = 5944;
    public static int PDfFileFilter = 5945;

    /// <summary>
    /// FFCalculate and FFInsuffPoint at 5946 and 5947 end the run. No field holds 5948 to 5999.
    /// </summary>
    public static int FFCalculate = 5946;
    public static int FFInsuffPoint = 5947;

    // work plane info stuffs
    public static int FenceVertexCountFmt = 6000;
    /// <summary>
    /// The work-plane group starts at FenceVertexCountFmt with 6000 and runs unbroken through
    /// WPDirectionTooSteep at 6037, 38 fields.
    /// </summary>
    public static int FencePlaneNormalFmt = 6001;
    public static int PointCountFmt = 6002;
    public static int CenterPointFmt = 6003;
    public static int RangeSizeFmt = 6004;
    public static int WPDisplayRangeFmt = 6005;
    public static int WPGridModeFmt = 6006;
    public static int WPOriginFmt = 6007;
    public static int WPXAxisFmt = 6008;
    public static int WPYAxisFmt = 6009;
    public static int WPZAxisFmt = 6010;
    public static int WPFilterAdded = 6011;
    public static int WPFilterRemoved = 6012;
    public static int CreatedCogoPointsFmt = 6013;
    public static int FailCogoPointsFmt = 6014;
    public static int PogFoundPointsFmt = 6015;
    public static int RestartUpdateIcons = 6016;
    public static int FailToLoadFmt = 6017;
    public static int NoLimitBoxDefined = 6018;
    public static int MultLimitBoxDefined = 6019;
    public static int FailImportMS50Fmt = 6020;
    public static int PointsOnGrid = 6021;
    public static int PogWPNotHorizontal = 6022;
    /// <summary>
    /// PogCommandActive at 6023 and PogCommandActive2 at 6024 are adjacent. Further on,
    /// PogGridTooDense 6030, PogGridTooDenseFmt 6031 and PogGridDenseAskFmt 6032 are three separate
    /// values despite their overlapping names.
    /// </summary>
    public static int PogCommandActive = 6023;
    public static int PogCommandActive2 = 6024;
    public static int PogGridDisplayNotOn = 6025;
    public static int PogFacingWorkplane = 6026;
    public static int PogFailProjectFence = 6027;
    public static int PogTurnOnPointVis = 6028;
    public static int PogDefineFenceFirst = 6029;
    public static int PogGridTooDense = 6030;
    public static int PogGridTooDenseFmt = 6031;
    public static int PogGridDenseAskFmt = 6032;
    public static int PogNoGridFound = 6033;
    public static int PogNoPointsFound = 6034;
    public static int WPAngleFWTooSmall = 6035;
    public static int WPAngleWWTooSmall = 6036;
    public static int WPDirectionTooSteep = 6037;

    /// <summary>
    /// No field holds 6038. OpenMS50Data resumes at 6039, and the numbers run unbroken through
    /// PrViewportModeFmt at 6059, across the blank line before PickFloorPoint, 21 fields.
    /// </summary>
    public static int OpenMS50Data = 6039;
    public static int OpenMS50Filter = 6040;
    /// <summary>
    /// In each of four pairs, the Kw entry sits one below its Pr partner: KwSmartPickMode 6041 and
    /// PrSmartPickMode 6042, KwWorkPlaneMode 6043 and PrWorkPlaneModeFmt 6044, KwWorkPlaneSet 6047
    /// and PrWorkPlaneSet 6048, and KwViewportMode 6058 and PrViewportModeFmt 6059.
    /// PrWorkPlaneRaise and PrWorkPlaneLower at 6045 and 6046 have no Kw partner.
    /// </summary>
    public static int KwSmartPickMode = 6041;
    public static int PrSmartPickMode = 6042;
    public static int KwWorkPlaneMode = 6043;
    public static int PrWorkPlaneModeFmt = 6044;
    public static int PrWorkPlaneRaise = 6045;
    public static int PrWorkPlaneLower = 6046;
    public static int KwWorkPlaneSet = 6047;
    public static int PrWorkPlaneSet = 6048;

    public static int PickFloorPoint = 6049;
    public static int PickWallPoint = 6050;
    public static int PickWallPoint1 = 6051;
    public static int PickWallPoint2 = 6052;
    public static int PickOrigin = 6053;
    public static int PickXAxis = 6054;
    public static int InstallationProblem = 6055;
    public static int WaitCycloneService = 6056;
    public static int OnlyHeXMLFiles = 6057;
    public static int KwViewportMode = 6058;
    public static int PrViewportModeFmt = 6059;

    // command license
    public static int ClmLicServerName = 6100;
    /// <summary>
    /// The command-license entries take 6100 to 6107, and the following group continues at 6108
    /// without a break, so 6100 to 6116 is one run of 17 fields. No field holds 6060 to 6099.
    /// </summary>
    public static int ClmLicServerPrompt = 6101;
    public static int ClmLicActSvrNotAvail = 6102;
    public static int ClmLicInvalidConfig = 6103;
    public static int ClmLicInvalidServer = 6104;
    public static int ClmLicFailServer = 6105;
    public static int ClmConnectServerWait = 6106;
    public static int ClmFixServer = 6107;

    public static int MS50NeedsCyclone803 = 6108;
    public static int MS50ImportIntErrFmt = 6109;
    public static int ACAD2010RibbonBug = 6110;
    public static int WarnCivil3DUnits = 6111;
    public static int PogComputeSmartPts = 6112;
    public static int SwitchViewportMode = 6113;
    /// <summary>
    /// GrowSteelSucc, GrowSteelFail and GrowSteelSuccFmt at 6114 to 6116 end that run. No field
    /// here holds 6117 to 6800, which at 684 values is the widest stretch without a field in this
    /// class.
    /// </summary>
    public static int GrowSteelSucc = 6114;
    public static int GrowSteelFail = 6115;
    public static int GrowSteelSuccFmt = 6116;

    // command
    public static int CmOpen = 6801;
    /// <summary>
    /// The command block runs unbroken from CmOpen at 6801 to CmCameraOff at 6858, 58 fields.
    /// </summary>
    public static int CmClose = 6802;
    public static int CmClip = 6803;
    public static int CmLimitBox = 6804;
    public static int CmLimitBoxOff = 6805;
    public static int CmLimitBoxOn = 6806;
    public static int CmSection = 6807;
    public static int CmSlice = 6808;
    public static int CmSlicef = 6809;
    public static int CmSliceb = 6810;
    public static int CmSliceOff = 6811;
    public static int CmHide = 6812;
    public static int CmHideIn = 6813;
    public static int CmHideOut = 6814;
    public static int CmShowIn = 6815;
    public static int CmShowOut = 6816;
    public static int CmHideOff = 6817;
    public static int CmHideRgns = 6818;
    public static int CmVisible = 6819;
    public static int CmDbCfg = 6820;
    public static int CmRegen = 6821;
    public static int CmAbout = 6822;
    public static int CmLoadMax = 6823;
    public static int CmCutPlanes = 6824;
    public static int CmLimitBoxes = 6825;
    public static int CmSnap = 6826;
    public static int CmPurge = 6827;
    public static int CmDump = 6828;
    public static int CmDebug = 6829;
    public static int CmLicenseInfo = 6830;
    public static int CmRef = 6831;
    public static int CmInfo = 6832;
    public static int CmColormap = 6833;
    public static int CmScanner = 6834;
    public static int CmScan = 6835;
    public static int CmScanWorld = 6836;
    public static int CmFitPipe = 6837;
    public static int CmConnectPipes = 6838;
    public static int CmFitPatch = 6839;
    public static int CmFitSection = 6840;
    public static int CmInterferenceCheck = 6841;
    public static int CmInterferenceOff = 6842;
    public static int CmHelp = 6843;
    public static int CmSetRegen = 6844;
    public static int CmSetPwd = 6845;
    public static int CmDefectReport = 6846;
    public static int CmSectionOff = 6847;
    public static int CmFitFlange = 6848;
    public static int CmClashMgr = 6849;
    public static int CmColorMode = 6850;
    public static int CmPointSpacing = 6851;
    public static int CmBvOpen = 6852;
    public static int CmBvClose = 6853;
    public static int CmBvShow = 6854;
    public static int CmKpOpen = 6855;
    public static int CmKpClose = 6856;
    public static int CmBvTool = 6857;
    public static int CmCameraOff = 6858;

    /// <summary>
    /// CmImport at 6870 sits before the export comment yet is contiguous with CmSave at 6871, so
    /// that label does not mark a change in numbering. No field holds 6859 to 6869.
    /// </summary>
    public static int CmImport = 6870;
    // export
    public static int CmSave = 6871;
    public static int CmSaveAs = 6872;
    public static int CmClipOff = 6873;
    public static int CmFence = 6874;
    public static int CmClipMgr = 6875;
    public static int CmClash = 6876;
    public static int CmPreference = 6877;
    public static int CmClipScheme = 6878;
    /// <summary>
    /// CmConfigure takes 6880, leaving 6879 without a field after CmClipScheme at 6878.
    /// CmPointVisible through CmImportMS50 then run to 6885.
    /// </summary>
    public static int CmConfigure = 6880;
    public static int CmPointVisible = 6881;
    public static int CmPointSelectable = 6882;
    public static int CmSmartView = 6883;
    public static int CmImportDb = 6884;
    public static int CmImportMS50 = 6885;



    // smart view
    public static int SmartClosestMode = 6921;
    /// <summary>
    /// The smart-view entries are seven consecutive values, 6921 to 6927, and no field holds 6886
    /// to 6920. SmartClosestMode at 6921 is a separate value from SmartClosest at 5323.
    /// </summary>
    public static int SmartHighestMode = 6922;
    public static int SmartLowestMode = 6923;
    public static int SmartGroundMode = 6924;
    public static int SmartPrevPreset = 6925;
    public static int SmartNextPreset = 6926;
    public static int SmartSettings = 6927;

    // steel flange
    public static int SteelSecIBeam = 6931;
    /// <summary>
    /// The steel-flange entries are five consecutive values, 6931 to 6935. No field holds 6928 to
    /// 6930.
    /// </summary>
    public static int SteelSecTee = 6932;
    public static int SteelSecChannel = 6933;
    public static int SteelSecTubular = 6934;
    public static int SteelSecAngle = 6935;

    /// <summary>
    /// CwForAutoCAD to CwForRevit take 6981 to 6984, no field holds 6985 to 6988, and
    /// CwForArcGISPro to CwViewerForAutoCAD take 6989 to 6992.
    /// </summary>
    public static int CwForAutoCAD = 6981;
    public static int CwForBricsCAD = 6982;
    public static int CwForNavisworks = 6983;
    public static int CwForRevit = 6984;
    public static int CwForArcGISPro = 6989;
    public static int CwForHiCAD = 6990;
    public static int CwViewerForRevit = 6991;
    public static int CwViewerForAutoCAD = 6992;


    // exceptions
    public static int CycloneExceptionFmt = 7000;
    // licensing
    public static int LicFailThreadFmt = 7001;
    /// <summary>
    /// CycloneExceptionFmt alone holds 7000. The licensing entries are sparse: 13 fields spread
    /// over 7001 to 7025, with no field at 7004, 7005, 7007, 7011, 7013 or 7018 to 7024. A
    /// licensing field's position in the list therefore does not give its value.
    /// </summary>
    public static int LicRcvFailThreadFmt = 7002;
    public static int LicGetMsgHowToDo = 7003;
    public static int LicFailCnvAddrFmt = 7006;
    public static int LicFailConnSvrFmt = 7008;
    public static int LicFailSendReqFmt = 7009;
    public static int LicFailRcvRespFmt = 7010;
    public static int LicFailPermission = 7012;
    public static int LicFinalizeConnFmt = 7014;
    public static int LicFailSocketFmt = 7015;
    public static int LicErrorProtocol = 7016;
    public static int LicFailSocket20 = 7017;
    /// <summary>
    /// LicSvrNotRunFmt at 7025 ends the licensing entries, eight values above LicFailSocket20 at
    /// 7017.
    /// </summary>
    public static int LicSvrNotRunFmt = 7025;
    // database management
    public static int FailConnDbOnSvrFmt = 7034;
    /// <summary>
    /// The database-management entries are 18 fields in four runs: 7034 to 7040, 7042, 7044 to
    /// 7046, and 7050 to 7056. No field holds 7026 to 7033, 7041, 7043 or 7047 to 7049.
    /// </summary>
    public static int DbNeedOptimizeFmt = 7035;
    public static int NoDirectoryFmt = 7036;
    /// <summary>
    /// UpdatePhase1Fail, UpdatePhase1Cancel, UpdatePhase1FailC and UpdatePhase1FailR take 7037 to
    /// 7040 in that order.
    /// </summary>
    public static int UpdatePhase1Fail = 7037;
    public static int UpdatePhase1Cancel = 7038;
    public static int UpdatePhase1FailC = 7039;
    public static int UpdatePhase1FailR = 7040;
    public static int UnableCreateDb = 7042;
    public static int FailAuthenticate = 7044;
    public static int UnrecoverableError = 7045;
    public static int InternalErrorRpt = 7046;
    public static int CantDestroyRemoteDb = 7050;
    public static int NeedCloseViewers = 7051;
    public static int NeedCloseMsView = 7052;
    public static int ToPermDeleteDbs = 7053;
    public static int ConfirmDeletion = 7054;
    public static int ConfirmPermDelDbs = 7055;
    public static int FailDelDbConnFmt = 7056;
    // steel standards
    public static int SteelStandards = 7071;
    /// <summary>
    /// SteelStandards at 7071 is followed by ten Steel entries at 7072 to 7081, one unbroken run of
    /// 11. These are apart from the SteelSec entries at 6931 to 6935.
    /// </summary>
    public static int SteelAustralia = 7072;
    public static int SteelBritan = 7073;
    public static int SteelCanada = 7074;
    public static int SteelChina = 7075;
    public static int SteelEurope = 7076;
    public static int SteelIndia = 7077;
    public static int SteelJapan = 7078;
    public static int SteelRussia = 7079;
    public static int SteelSouthAfrica = 7080;
    public static int SteelUniteStates = 7081;

    // administration
    public static int AdminFailAccessSvr = 7100;
    /// <summary>
    /// The administration block has five Admin entries at 7100 to 7104, no field for 7105 to 7119,
    /// then twelve Oc entries from 7120 to 7131.
    /// </summary>
    public static int AdminNoDirDb = 7101;
    public static int AdminNoSecuRec = 7102;
    public static int AdminNoRemotePwd = 7103;
    public static int AdminWrongPwd = 7104;
    public static int OcInvalidDbName = 7120;
    public static int OcInvalidRemoveDb = 7121;
    public static int OcDbNameResvFmt = 7122;
    public static int OcDirNotExistFmt = 7123;
    public static int OcInvalidCharFn = 7124;
    public static int OcDbExistFmt = 7125;
    public static int OcDbExistWFmt = 7126;
    public static int OcCantCreateAtRoot = 7127;
    public static int OcCantCreateObj = 7128;
    public static int OcParentNull = 7129;
    public static int OcInvalidName = 7130;
    public static int OcSupportFat32 = 7131;
    // PRO TXN ERROR
    public static int PtDbAlreadyOpenFmt = 7140;
    /// <summary>
    /// The Pt entries run unbroken from 7140 to 7158, 19 fields. No field holds 7132 to 7139.
    /// </summary>
    public static int PtDbIsNotOpenFmt = 7141;
    public static int PtAlreadyConnSvrFmt = 7142;
    public static int PtNotConnSvrFmt = 7143;
    public static int PtDbConnNotCloseFmt = 7144;
    public static int PtTooManyUsersFmt = 7145;
    public static int PtOutOfMemory = 7146;
    public static int PtDbNotAvailFmt = 7147;
    public static int PtDbNotAccessFmt = 7148;
    public static int PtDbNotSharableFmt = 7149;
    public static int PtDiskIsFullFmt = 7150;
    public static int PtDbAlreadyExistFmt = 7151;
    public static int PtDbOldVersionFmt = 7152;
    public static int PtSvrUnavailFmt = 7153;
    public static int PtLicNotRunningFmt = 7154;
    public static int PtLowlvlNeedRepair = 7155;
    public static int PtRcvyFileError = 7156;
    public static int PtRcvyMissing = 7157;
    public static int PtUserBreak = 7158;

    // operation
    public static int OpCollectObjsDot = 7170;
    /// <summary>
    /// The operation entries run from 7170 to 7179, skip 7180 and 7181, and continue at 7182. From
    /// there the numbers do not break until ComputingNormalsDot at 7198, though two more group
    /// comments start along the way.
    /// </summary>
    public static int OpLockObjsDot = 7171;
    public static int OpRemoveObsObjsDot = 7172;
    public static int OpRemoveTempObjsDot = 7173;
    public static int OpPrioritizeObjsDot = 7174;
    public static int OpUpdateOldObjsDot = 7175;
    public static int OpCheckDbDot = 7176;
    public static int OpProcessObjsDot = 7177;
    public static int OpUpdatePointClouds = 7178;
    public static int OpUpdatePcAddInfo = 7179;
    /// <summary>
    /// OpReplacePipingDot resumes at 7182 after the two values no field takes. It is a separate
    /// value from OpReplacingPcDot at 7196.
    /// </summary>
    public static int OpReplacePipingDot = 7182;
    public static int OpWaitForRemovalDot = 7183;
    public static int OpRemoveDelObjDot = 7184;
    public static int UpgradingObsObjDot = 7185;

    public static int ConvertingCloudsDot = 7186;
    public static int CommitingClouds = 7187;

    //optimize
    public static int CmReoFileDelete = 7188;
    /// <summary>
    /// The optimize comment starts at CmReoFileDelete with 7188, one after CommitingClouds at 7187,
    /// so the operation and optimize entries share one unbroken range.
    /// </summary>
    public static int CmBackupCreateF = 7189;
    public static int CompactingDbDot = 7190;
    public static int CheckingDbDot = 7191;
    public static int OpCheckWrappersDot = 7192;
    public static int OpCheckObjectsDot = 7193;
    public static int OpUpdatSchemaDot = 7194;
    public static int OpFailed = 7195;
    public static int OpReplacingPcDot = 7196;
    public static int ConvertingBlocksDot = 7197;
    public static int ComputingNormalsDot = 7198;


    /// <summary>
    /// OptimizeDbOptions takes 7203; no field holds 7199 to 7202. The values then run unbroken to
    /// ConfirmCpWoBackup at 7230, 28 fields across the blank line.
    /// </summary>
    public static int OptimizeDbOptions = 7203;
    public static int OptSelOptions = 7204;
    public static int DoYouAddMultiDb = 7205;
    public static int ConfigureDbOnFmt = 7206;
    public static int WarnFATDeprecated = 7207;

    public static int DbRcvyFolderNFound = 7208;
    public static int DbNeedOptimize = 7209;
    public static int DbBeenRepaired = 7210;
    public static int DbRecovyMoreInfo1 = 7211;
    public static int DbRecovyMoreFmt1 = 7212;
    public static int DbRecovyMoreFmt2 = 7213;
    public static int DbRecoveryFolder = 7214;
    public static int DbRecovyNoAccFmt = 7215;
    public static int DbRecovyRecommd = 7216;
    public static int DbRecovyContinue = 7217;
    public static int DbCorrupPossible = 7218;
    public static int DbCompFollowingDbs = 7219;
    public static int DbCompAskContinue = 7220;
    public static int ConfirmCompaction = 7221;
    /// <summary>
    /// The numbered backup entries do not follow their digits. DbBackupConfirm1 is at 7222,
    /// DbBackupFmt1 and DbBackupFmt2 at 7223 and 7224, then ConfirmBackupBfCp 7225 and
    /// DbBackupConfirm2 7226 come before DbBackupFmt3 7227 and DbBackupFmt4 7228.
    /// </summary>
    public static int DbBackupConfirm1 = 7222;
    public static int DbBackupFmt1 = 7223;
    public static int DbBackupFmt2 = 7224;
    public static int ConfirmBackupBfCp = 7225;
    public static int DbBackupConfirm2 = 7226;
    public static int DbBackupFmt3 = 7227;
    public static int DbBackupFmt4 = 7228;
    public static int DbBackupContinue = 7229;
    public static int ConfirmCpWoBackup = 7230;

    // cyclone jet
    public static int JetNotImplemented = 7239;
    /// <summary>
    /// The cyclone jet entries run unbroken from 7239 to Projects at 7249, eleven fields. No field
    /// holds 7231 to 7238.
    /// </summary>
    public static int JetNotSupported = 7240;
    public static int TipImportRecent = 7241;
    public static int FailJetProjectsFmt = 7242;
    public static int NoJetProjectsFmt = 7243;
    public static int SelectJetProject = 7244;
    public static int FailJetWorkspaceFmt = 7245;
    public static int FailJetWorkspace = 7246;
    public static int OpenJetPointCloud = 7247;
    public static int OpenJetPCFilter = 7248;
    public static int Projects = 7249;

    // quick label
    public static int QuickLb = 7250;
    /// <summary>
    /// QuickLb at 7250 begins a run that continues without a break to TipCADUcsList at 7277.
    /// Entries from CannotOpenBothJetCycloneClouds at 7260 onward sit under the quick-label comment
    /// only by value.
    /// </summary>
    public static int QuickLbOptionsCn = 7251;
    public static int KwQuickLb = 7252;
    public static int QuickLbCenterCn = 7253;
    public static int QuickLbRangeCn = 7254;
    public static int QuickLbBottomCn = 7255;
    public static int QuickLbTopCn = 7256;
    public static int QuickLbInflationCn = 7257;
    public static int KwQuickLbRange = 7258;
    public static int QuickLbBoxRangeCn = 7259;
    public static int CannotOpenBothJetCycloneClouds = 7260;
    public static int RecentProjects = 7261;
    public static int DontEmbedRegen = 7262;
    public static int Dont2DWireCmdIssue = 7263;
    public static int PaperSpaceNoSupp = 7264;
    public static int FailJetProject = 7265;
    public static int CycloneCatalogInfo = 7266;
    public static int CatalogNotFound = 7267;
    public static int RecapNotSupport = 7268;
    public static int JSEInfo = 7269;
    public static int FailLaunchBrowser = 7270;
    public static int BestFitPlineSetting = 7271;
    public static int TipRecentProjects = 7272;

    /// <summary>
    /// The five Tip entries, from TipUnitList 7273 to TipCADUcsList 7277, continue that run across
    /// the blank line.
    /// </summary>
    public static int TipUnitList = 7273;
    public static int TipUnitListWarn = 7274;
    public static int TipUnitListWarnFmt = 7275;
    public static int TipPcUcsList = 7276;
    public static int TipCADUcsList = 7277;

    // dlg:CycloneAbout
    public static int CopyrightIngr = 7280;
    public static int ContactSupportIngr = 7281;
    public static int ReportToMakerIngr = 7282;
    public static int DefectReportIngrFmt = 7283;

    /// <summary>
    /// SelectJetProjectFrm to ModifyJetStreamServer take 7284 to 7286, continuing from 7283. No
    /// field holds 7287.
    /// </summary>
    public static int SelectJetProjectFrm = 7284;
    public static int ImportPointCloudData = 7285;
    public static int ModifyJetStreamServer = 7286;

    // dlg:InfoDlg
    public static int FRM_WARNING = 7288;
    /// <summary>
    /// FRM_WARNING at 7288 through ERR_HELPFILENF at 7294 are seven consecutive values, even though
    /// each sits under its own dialog or command comment.
    /// </summary>
    public static int FRM_INFO = 7289;
    // dlg:TechSupportDlg
    public static int CMD_TECH_SUPPORT = 7290;
    // dlg:AntiPiracyDlg
    public static int CMD_ANTI_PIRACY = 7291;
    // dlg:RightsInfo
    public static int FRM_RIGHTS = 7292;
    // dlg:LicenseInfo
    public static int FRM_LICENSE = 7293;
    // cmd:about
    public static int ERR_HELPFILENF = 7294;

    // dlg:ClashManager
    public static int NUMCLASH = 7300;
    /// <summary>
    /// The ClashManager dialog entries run unbroken from NUMCLASH at 7300 to CLASH_DELETE at 7320,
    /// 21 fields across the blank line. No field holds 7295 to 7299.
    /// </summary>
    public static int CLASH_METHOD = 7301;
    public static int THRESHOLD = 7302;
    public static int LASTRUN = 7303;
    public static int STATUS = 7304;
    /// <summary>
    /// STATUS_NEW, STATUS_RUN and STATUS_DONE take 7305 to 7307. They are distinct from ClashNew at
    /// 5835 and ClashActive at 5836.
    /// </summary>
    public static int STATUS_NEW = 7305;
    public static int STATUS_RUN = 7306;
    public static int STATUS_DONE = 7307;
    public static int CLASH_TEST_CLASH = 7308;
    public static int CLASH_TEST_ANTI_CLASH = 7309;
    public static int CLASH_DELETE_ONE = 7310;
    /// <summary>
    /// CLASH_DELETE_ONE 7310, CLASH_DELETE_ALL 7311 and CLASH_DELETE 7320 are three separate
    /// values.
    /// </summary>
    public static int CLASH_DELETE_ALL = 7311;
    public static int CLASH_VERIFY_ALL = 7312;
    public static int CLASH_RESET_ALL = 7313;
    public static int CLASH_INPUT_SELECTED = 7314;
    public static int CLASH_GEOMETRY_ID = 7315;
    public static int CLASH_TAB_SELECTION = 7316;
    public static int CLASH_TAB_RESULT = 7317;

    public static int EXPORT_TXT_FILE = 7318;
    public static int CLASH_SELECT_ALL = 7319;
    public static int CLASH_DELETE = 7320;

    /// <summary>
    /// LineStart at 7351 starts a run of 40 values that does not break until SilhouetteNACyclone95
    /// at 7390, across two blank lines. No field holds 7321 to 7350.
    /// </summary>
    public static int LineStart = 7351;
    public static int LineNext = 7352;
    public static int Line2PStart = 7353;
    public static int Line2PEnd = 7354;
    public static int Arc3PStart = 7355;
    public static int Arc3PSecond = 7356;
    public static int Arc3PEnd = 7357;
    public static int LinesStart = 7358;
    public static int LinesStart2P = 7359;
    public static int LinesStart1P = 7360;
    public static int LinesNextUn = 7361;
    public static int Lines2PFromUn = 7362;
    public static int Lines2PToUn = 7363;
    public static int PlineStart = 7364;
    public static int PlineNextLinUn = 7365;
    public static int PlineNextArcUn = 7366;
    public static int PlineArcSecond = 7367;
    public static int PlineArcEnd = 7368;
    public static int FitLineFail = 7369;
    public static int FitArcFail = 7370;
    public static int GrowLineFail = 7371;
    public static int QSliceThickFmt = 7372;
    public static int QSliceRedoThickFmt = 7373;
    public static int FailConnectToRcp = 7374;
    public static int ConnectToRcpSuccess = 7375;

    public static int PlineSegRejectFit = 7376;
    public static int PlineSegRejectGrow = 7377;
    public static int PlineCloseWarn = 7378;
    public static int StretchSelectObj = 7379;
    public static int StretchNotSuppored = 7380;
    public static int StretchSelectEnd = 7381;
    public static int StretchToPoint = 7382;
    public static int CmdNoLongerSupported = 7383;
    public static int JsServerFmt = 7384;
    public static int SilhouetteIsOn = 7385;
    public static int SilhouetteIsOff = 7386;
    public static int CmdNAorNeeded = 7387;
    public static int FuncNotAvailInJse = 7388;

    public static int SilhouetteNANoNormal = 7389;
    public static int SilhouetteNACyclone95 = 7390;

    /// <summary>
    /// The Kw entries here take 7401 to 7409 without a break. No field holds 7391 to 7400.
    /// </summary>
    public static int KwCloseUndo = 7401;
    public static int Kw1PCloseUndo = 7402;
    public static int Kw2PCloseUndo = 7403;
    public static int Kw2Point = 7404;
    public static int Kw1Point = 7405;
    public static int KwPlineLinUndo = 7406;
    public static int KwPlineArcUndo = 7407;
    public static int KwSketchOnce = 7408;
    public static int KwSketchUndo = 7409;

    /// <summary>
    /// The ten Pline entries take 7421 to 7430. No field holds 7410 to 7420.
    /// </summary>
    public static int PlineStartLine = 7421;
    public static int PlineStartLine2P = 7422;
    public static int PlineNextLine = 7423;
    public static int PlineNextLine2P = 7424;
    public static int PlineStartArc = 7425;
    public static int PlineStartArc3P = 7426;
    public static int PlineArcMid = 7427;
    public static int PlineArcTo = 7428;
    public static int PlineNextArc = 7429;
    public static int PlineNextArc3P = 7430;

    /// <summary>
    /// The KwPline entries take 7441 to 7448. For the first six, the value is the Pline counterpart
    /// plus 20, as with PlineStartLine 7421 and KwPlineStartLine 7441. PlineArcMid and PlineArcTo
    /// at 7427 and 7428 have no Kw partner, so KwPlineNextArc at 7447 is only 18 above PlineNextArc
    /// at 7429.
    /// </summary>
    public static int KwPlineStartLine = 7441;
    public static int KwPlineStartLine2P = 7442;
    public static int KwPlineNextLine = 7443;
    public static int KwPlineNextLine2P = 7444;
    public static int KwPlineStartArc = 7445;
    public static int KwPlineStartArc3P = 7446;
    public static int KwPlineNextArc = 7447;
    public static int KwPlineNextArc3P = 7448;

    /// <summary>
    /// GrowArcFail at 7461 starts a run that joins the prompts below; no field holds 7449 to 7460.
    /// LineSegRejectFit at 7464 is a separate value from PlineSegRejectFit at 7376.
    /// </summary>
    public static int GrowArcFail = 7461;
    public static int ArcSegRejectFit = 7462;
    public static int ArcSegRejectGrow = 7463;
    public static int LineSegRejectFit = 7464;
    public static int LineSegRejectGrow = 7465;
    public static int SegCloseWarn = 7466;

    /// <summary>
    /// The BRIRIVO, alignment and pick-point prompts continue without a gap from 7467 to 7496.
    /// </summary>
    public static int BRIRIVONotSupport32bit = 7467;
    public static int OpenBRIRIVOFile = 7468;

    public static int AdjustAngle = 7469;
    public static int BRIRIVONoPointCloud = 7470;
    public static int WarnAlignPointCloud = 7471;
    public static int WarnAlignApply = 7472;
    /// <summary>
    /// Pick1stPoint to Pick3rdPoint take 7473 to 7475, and their InModel forms take 7476 to 7478,
    /// so each InModel entry is its plain one plus 3. The Plane entries keep that offset (7479 to
    /// 7482). The Axis entries have two points each, so Axis1stPointInModel is Axis1stPoint plus 2
    /// (7485 to 7487).
    /// </summary>
    public static int Pick1stPoint = 7473;
    public static int Pick2ndPoint = 7474;
    public static int Pick3rdPoint = 7475;
    public static int Pick1stPointInModel = 7476;
    public static int Pick2ndPointInModel = 7477;
    public static int Pick3rdPointInModel = 7478;
    public static int Plane1stPoint = 7479;
    public static int Plane2ndPoint = 7480;
    public static int Plane3rdPoint = 7481;
    public static int Plane1stPointInModel = 7482;
    public static int Plane2ndPointInModel = 7483;
    public static int Plane3rdPointInModel = 7484;
    public static int Axis1stPoint = 7485;
    public static int Axis2ndPoint = 7486;
    public static int Axis1stPointInModel = 7487;
    public static int Axis2ndPointInModel = 7488;
    /// <summary>
    /// Rotate1stPoint to Rotate3rdPoint take 7489 to 7491, and RotateTgt1stPoint and
    /// RotateTgt2ndPoint take 7492 and 7493, one entry fewer. Move1stPoint and Move2ndPoint end the
    /// prompts at 7494 and 7495.
    /// </summary>
    public static int Rotate1stPoint = 7489;
    public static int Rotate2ndPoint = 7490;
    public static int Rotate3rdPoint = 7491;
    public static int RotateTgt1stPoint = 7492;
    public static int RotateTgt2ndPoint = 7493;
    public static int Move1stPoint = 7494;
    public static int Move2ndPoint = 7495;

    /// <summary>
    /// WarnOrthoImageResFmt at 7496 ends that run. No field here holds 7497 to 7516.
    /// </summary>
    public static int WarnOrthoImageResFmt = 7496;

    /// <summary>
    /// From ExceptionReadFile at 7517 to ClmCantChangeSvr2 at 7598, the values never skip: 82
    /// fields spread over eleven groups separated by blank lines.
    /// </summary>
    public static int ExceptionReadFile = 7517;
    public static int FailOpenFile = 7518;
    public static int FailOpenFileFmt = 7519;
    public static int OpenR360Deliverable = 7520;
    /// <summary>
    /// FailR360ProjectsFmt through FailR360Workspace, at 7521 to 7525, follow the same order as
    /// FailJetProjectsFmt through FailJetWorkspace at 7242 to 7246. Each R360 entry is 279 above
    /// its Jet counterpart; for example 7242 + 279 = 7521.
    /// </summary>
    public static int FailR360ProjectsFmt = 7521;
    public static int NoR360ProjectsFmt = 7522;
    public static int SelectR360Project = 7523;
    public static int FailR360WorkspaceFmt = 7524;
    public static int FailR360Workspace = 7525;
    public static int NotSupportedVersion = 7526;
    public static int NeedPubLicR360 = 7527;
    public static int FailResolveMsViewFmt = 7528;
    public static int FailResolveJsFmt = 7529;
    public static int FailResolveR360Fmt = 7530;
    public static int FailRelocateBririvoFmt = 7531;
    public static int SelectBririvoOnlyFmt = 7532;
    public static int PcAlreadyInProject = 7533;
    public static int UnknownExceptionFmt = 7534;

    public static int BririvoFileResolvedFmt = 7535;
    public static int BririvoFileFailFindFmt = 7536;

    public static int OpenCycloneENTERPRISE = 7537;
    public static int EnterFileName = 7538;
    public static int FileExtUnsupported = 7539;
    public static int FuncNotSupportPct = 7540;
    public static int Reg360NotSupport32 = 7541;
    public static int SwitchToCyENT = 7542;
    public static int CyEntServerName = 7543;
    public static int CyEntServerPort = 7544;
    public static int ChangeCyEntNamePort = 7545;

    /// <summary>
    /// CycloneENTERPRISE at 7546 is a separate value from OpenCycloneENTERPRISE at 7537, nine below
    /// it.
    /// </summary>
    public static int CycloneENTERPRISE = 7546;
    public static int JetStreamEnterprise = 7547;
    public static int CycloneCore = 7548;

    public static int MultiPcNotSupported = 7549;
    public static int FailOpenPointCloudFmt = 7550;
    public static int FailOpenPointCloud = 7551;
    public static int ProjectNoPointCloud = 7552;
    public static int NoSetupFound = 7553;
    public static int NoClassModelFound = 7554;
    public static int NoPcModel = 7555;

    public static int SupportLGSXFiles = 7556;
    public static int BRIRIVOConvertNowInfo = 7557;
    public static int SupportOnlyNewCyENT = 7558;
    public static int UpgradeCyENTProjects = 7559;
    public static int UpgradeR360Projects = 7560;
    public static int StopSupportJSE = 7561;
    public static int UpgradeCyENTProject = 7562;

    public static int BRIRIVOConvertedFmt = 7563;
    public static int OpenConvertedLGSX = 7564;
    public static int ContinueOpenBRIRIVO = 7565;
    public static int ConvertToLGSXFmt = 7566;

    public static int MatchCyENTProjectFmt = 7567;
    public static int OpenCyENTProjectQ = 7568;
    public static int ConvertToLGSX = 7569;

    public static int CompatibilityWarning = 7570;
    public static int NewProjectVersion = 7571;
    public static int InvalidProjectFile = 7572;
    public static int CompatibilityError = 7573;
    public static int WarnProjMultiOldData = 7574;
    public static int MixOldNewBririvoData = 7575;
    public static int OnlyAddNewLgsx = 7576;
    public static int CantAddNewLgsx = 7577;
    public static int AllRefSwitchToLgsx = 7578;
    public static int NotRefSwitchToLgsx = 7579;

    public static int WarnFrameWndActive = 7580;
    public static int RshAlignFailedFmt = 7581;
    public static int ContinueOpenProject = 7582;
    public static int ContinueOpenBririvoFile = 7583;
    public static int AllPointClouds = 7584;
    public static int FailSwitchLgsxFmt = 7585;
    public static int ActiveSliceAdjusted = 7586;
    public static int NoVisPointsFound = 7587;
    public static int CvtTooManyPointsFmt = 7588;
    public static int CvtPointsToEntFmt = 7589;
    public static int DxfTooManyPointsFmt = 7590;
    public static int ExportToDXFFile = 7591;
    public static int DXFFile = 7592;

    /// <summary>
    /// ClmLicServerReadyFmt to ClmCantChangeSvr2, at 7593 to 7598, share the Clm prefix with 6100
    /// to 6107 but lie far from them in value.
    /// </summary>
    public static int ClmLicServerReadyFmt = 7593;
    public static int ClmLicServerNotFmt = 7594;
    public static int ClmChangeServerSucc = 7595;
    public static int ClmChangeServerNot = 7596;
    public static int ClmCantChangeSvr1 = 7597;
    public static int ClmCantChangeSvr2 = 7598;

    /// <summary>
    /// InvalidFilter at 7599 continues the run, which breaks only once: FitPolyline at 7604 is
    /// followed by PolylineCommit at 7607, and no field holds 7605 or 7606.
    /// </summary>
    public static int InvalidFilter = 7599;
    public static int PolylineGuided = 7600;
    public static int PolylineAuto = 7601;
    public static int FitLine = 7602;
    public static int FitArc = 7603;
    public static int FitPolyline = 7604;
    public static int PolylineCommit = 7607;
    public static int AdjustSlicePos = 7608;
    public static int SetPlanView = 7609;
    public static int ViewManipulation = 7610;
    public static int DeleteObject = 7611;
    public static int Undo = 7612;
    public static int Redo = 7613;
    public static int Parameters = 7614;

    /// <summary>
    /// Options at 7615 continues from Parameters at 7614. From PolylineCommit at 7607, the values
    /// do not break again until CatalogItemFmt at 7743, 137 fields.
    /// </summary>
    public static int Options = 7615;
    public static int MaxRMSError = 7616;
    public static int FixedShape = 7617;
    public static int CurveAccuracy = 7618;
    public static int IntersectionTol = 7619;
    public static int PerpendiTol = 7620;
    public static int HasSpatialGrid = 7621;
    public static int SpatialGrid = 7622;
    public static int HasAngularGrid = 7623;
    public static int AngularGrid = 7624;
    public static int SliceThickness = 7625;

    public static int NextSegment = 7626;
    public static int OnePointLine = 7627;
    public static int TwoPointLine = 7628;
    public static int TwoPointArc = 7629;
    public static int ThreePointArc = 7630;
    /// <summary>
    /// SketchLine at 7631 and SketchArc at 7638 are not adjacent; SketchArc comes after
    /// ExtractWallLines and ImportF360Dxf at 7636 and 7637.
    /// </summary>
    public static int SketchLine = 7631;
    public static int LineSegment = 7632;
    public static int ArcSegment = 7633;
    public static int ClosePolyline = 7634;
    public static int EndPolyline = 7635;

    public static int ExtractWallLines = 7636;
    public static int ImportF360Dxf = 7637;

    public static int SketchArc = 7638;
    public static int GapToConnect = 7639;

    public static int AutoAdvance = 7640;
    public static int PolylineCommitFmt = 7641;
    public static int FailProcessWallFmt = 7642;
    public static int ExceptionProcessWall = 7643;

    public static int PickNextSegConn = 7644;
    public static int DefaultSelectPrm = 7645;
    public static int WindowWithinSel = 7646;
    public static int WindowCrossSel = 7647;
    public static int ViewManipulate = 7648;

    public static int NoQuickSliceActive = 7649;
    public static int NoQuickSliceWarn = 7650;
    public static int NotFoundFidle360Dxf = 7651;
    public static int DxfImportLinesFmt = 7652;
    public static int OperationNotAllowed = 7653;
    /// <summary>
    /// The Ribbon entries and their Tip partners have no fixed distance. RibbonSelect 7659 and
    /// TipSelect 7681 differ by 22, as do the next five pairs through RibbonPlanView 7664 and
    /// TipPlanView 7686. RibbonOrthoLine 7687 and TipOrthoLine 7688 differ by 1, as do
    /// RibbonLineVisible with TipLineVisible and RibbonChangeOrigin with TipChangeOrigin.
    /// </summary>
    public static int RibbonMain = 7654;
    public static int RibbonPanelProcess = 7655;
    public static int RibbonPanelTools = 7656;
    public static int RibbonPanelEdit = 7657;
    public static int RibbonPanelViewing = 7658;
    public static int RibbonSelect = 7659;
    public static int RibbonSelectAll = 7660;
    public static int RibbonDelete = 7661;
    public static int RibbonPointVisible = 7662;
    public static int RibbonPointPickable = 7663;
    public static int RibbonPlanView = 7664;
    public static int RibbonCancelTool = 7665;
    public static int File = 7666;
    public static int Close = 7667;
    public static int Window = 7668;
    public static int StatusBar = 7669;
    public static int Properties = 7670;
    public static int SliceBar = 7671;
    public static int Output = 7672;

    public static int ActiveToolCloseFirst = 7673;
    /// <summary>
    /// TipImportF360Dxf at 7674 and TipExtractWallLines at 7675 reverse the order of
    /// ExtractWallLines at 7636 and ImportF360Dxf at 7637.
    /// </summary>
    public static int TipImportF360Dxf = 7674;
    public static int TipExtractWallLines = 7675;
    public static int TipPolylineAuto = 7676;
    public static int TipPolylineCommit = 7677;
    public static int TipFitPolyline = 7678;
    public static int TipFitLine = 7679;
    public static int TipFitArc = 7680;
    public static int TipSelect = 7681;
    public static int TipSelectAll = 7682;
    public static int TipDelete = 7683;
    public static int TipPointVisible = 7684;
    public static int TipPointPickable = 7685;
    public static int TipPlanView = 7686;
    public static int RibbonOrthoLine = 7687;
    public static int TipOrthoLine = 7688;
    public static int FpSelectionFmt = 7689;
    public static int FpDxfImportFmt = 7690;
    public static int FpNoPlineExplode = 7691;
    public static int QueryPoints = 7692;
    public static int FpExtractWallLines = 7693;
    public static int FpAddWallLines = 7694;
    public static int FpPrepareAddWallLines = 7695;
    public static int UndoSegment = 7696;
    public static int RibbonLineVisible = 7697;
    public static int TipLineVisible = 7698;
    public static int WarnQuickSliceToUcs = 7699;
    public static int RibbonChangeOrigin = 7700;
    public static int TipChangeOrigin = 7701;

    /// <summary>
    /// Each pipe-tool entry from FitPipeSystem 7702 to PipeSystemSave 7707 has its Tip partner 8
    /// higher, from TipFitPipeSystem 7710 to TipPipeSystemSave 7715. PipeVisible at 7708 is instead
    /// followed directly by TipPipeVisible at 7709.
    /// </summary>
    public static int FitPipeSystem = 7702;
    public static int FitPipe = 7703;
    public static int ConnectPipe = 7704;
    public static int EndTool = 7705;
    public static int Perspective = 7706;
    public static int PipeSystemSave = 7707;
    public static int PipeVisible = 7708;
    public static int TipPipeVisible = 7709;
    public static int TipFitPipeSystem = 7710;
    public static int TipFitPipe = 7711;
    public static int TipConnectPipe = 7712;
    public static int TipEndTool = 7713;
    public static int TipPerspective = 7714;
    public static int TipPipeSystemSave = 7715;
    public static int RestartTool = 7716;
    public static int ViewRotate = 7717;
    public static int ViewPan = 7718;
    public static int ViewAll = 7719;

    /// <summary>
    /// ConnectBranch at 7720 and TipConnectBranch at 7721 are adjacent. RedoSegment at 7722 lies 26
    /// above UndoSegment at 7696.
    /// </summary>
    public static int ConnectBranch = 7720;
    public static int TipConnectBranch = 7721;
    public static int RedoSegment = 7722;
    public static int FailedFmt = 7723;
    public static int SuccessfulFmt = 7724;
    public static int ExceptionInFmt = 7725;
    public static int InDaysFmt = 7726;


    /// <summary>
    /// FitCableTraySystem to ConnectCableTray take 7727 to 7729, with Tip partners 3 higher at 7730
    /// to 7732; the first of these is named TipCableTraySystem. CableTrayVisible at 7733 and
    /// CableTraySave at 7738 each have their Tip partner one above.
    /// </summary>
    public static int FitCableTraySystem = 7727;
    public static int FitCableTray = 7728;
    public static int ConnectCableTray = 7729;
    public static int TipCableTraySystem = 7730;
    public static int TipFitCableTray = 7731;
    public static int TipConnectCableTray = 7732;
    public static int CableTrayVisible = 7733;
    public static int TipCableTrayVisible = 7734;
    public static int GrowCableTraySucc = 7735;
    public static int GrowCableTrayFail = 7736;

    /// <summary>
    /// TipConnectCBTee at 7737 has no field of the same name without the Tip prefix in this class.
    /// </summary>
    public static int TipConnectCBTee = 7737;

    public static int CableTraySave = 7738;
    public static int TipCableTraySave = 7739;

    public static int ConnectCableTraySucc = 7740;
    public static int ConnectCableTrayFail = 7741;
    /// <summary>
    /// PipeSysSelectionFmt at 7742 and CatalogItemFmt at 7743 end the run that began at 7607.
    /// </summary>
    public static int PipeSysSelectionFmt = 7742;

    public static int CatalogItemFmt = 7743;

    /// <summary>
    /// The Cat entries start at 7801, after 7744 to 7800 which no field holds, and run unbroken to
    /// CatErrLength at 7831, 31 fields.
    /// </summary>
    public static int CatSpec = 7801;
    public static int CatNorminalOD = 7802;
    public static int CatActualOD = 7803;
    public static int CatNorminal = 7804;
    public static int CatFlangeDiameter = 7805;
    public static int CatFlangeThickness = 7806;
    public static int CatHubBaseOD = 7807;
    public static int CatDepth = 7808;
    public static int CatWidth = 7809;
    public static int CatLength = 7810;
    public static int CatRaisedFace = 7811;
    public static int CatErr = 7812;
    public static int CatSpecification = 7813;
    public static int CatWebThickness = 7814;
    public static int CatCentroidX = 7815;
    public static int CatCentroidY = 7816;
    public static int CatVertLength = 7817;
    public static int CatHorizLength = 7818;
    public static int CatMatching = 7819;
    public static int CatGrossError = 7820;
    /// <summary>
    /// CatErrDepth 7821 and CatErrWidth 7822 are 13 above CatDepth 7808 and CatWidth 7809.
    /// CatErrLength 7831, however, is 21 above CatLength 7810, and CatErrWebThick 7823 is only 9
    /// above CatWebThickness 7814, so no fixed offset links a Cat entry to its CatErr form. CatErr
    /// itself, at 7812, is a separate value.
    /// </summary>
    public static int CatErrDepth = 7821;
    public static int CatErrWidth = 7822;
    public static int CatErrWebThick = 7823;
    public static int CatErrFlangeThick = 7824;
    public static int CatErrVertLength = 7825;
    public static int CatErrHorizLength = 7826;
    public static int CatErrThickness = 7827;
    public static int CatErrActualOD = 7828;
    public static int CatErrFlangeDiam = 7829;
    public static int CatErrHubBaseOD = 7830;
    public static int CatErrLength = 7831;

    /// <summary>
    /// UseCatalog at 7832 continues the Cat run across the blank lines, and the values keep rising
    /// by one through DetectElbow at 7851. That makes 7801 to 7851 one unbroken range of 51 fields.
    /// </summary>
    public static int UseCatalog = 7832;


    public static int Standard = 7833;
    public static int BendRatio = 7834;
    public static int BranchRatio = 7835;
    public static int Miter = 7836;


    // CreatePipeSystem dialog
    public static int DetectBend = 7837;
    /// <summary>
    /// DetectBend at 7837 and DetectBranch at 7838, under the CreatePipeSystem comment, sit
    /// directly after Miter at 7836. DetectElbow at 7851 belongs with them by name but closes the
    /// table.
    /// </summary>
    public static int DetectBranch = 7838;

    // CoordinateManager dialog
    public static int WidthAxis = 7839;
    /// <summary>
    /// The CoordinateManager entries run from WidthAxis at 7839 to Arbitrary at 7849 without a
    /// break.
    /// </summary>
    public static int DepthAxis = 7840;
    public static int IncrementX = 7841;
    public static int IncrementY = 7842;
    public static int IncrementZ = 7843;
    public static int RotateBy = 7844;
    public static int AngleInDeg = 7845;
    /// <summary>
    /// XAxis, YAxis and ZAxis at 7846 to 7848 are separate from X, Y and Z at 5269 to 5271. They
    /// are also separate from Axis1stPoint and the other Axis prompts at 7485 to 7488.
    /// </summary>
    public static int XAxis = 7846;
    public static int YAxis = 7847;
    public static int ZAxis = 7848;
    /// <summary>
    /// After Arbitrary at 7849, only SupportReducing at 7850 and DetectElbow at 7851 remain. Since
    /// 7851 is the largest value in the class, no field here holds any value above it.
    /// </summary>
    public static int Arbitrary = 7849;

    // reducing versus concentric check
    public static int SupportReducing = 7850;

    // automatic pipe system detection/fitting
    public static int DetectElbow = 7851;
  }
}
