/*
 * Stand-in for the point-cloud engine's native library CwControls.2022.dll (built here as
 * libCwControls.so; CloudWorx.dll.config maps the name). Shared C declarations of the structs
 * that cross the P/Invoke boundary; the C# twins live in CloudWorx/src/SelviZa/CloudWorx.
 * All structs are sequential with natural alignment; C# bool = 4-byte int; Unicode strings are
 * UTF-16 (uint16_t), Ansi strings are char* (UTF-8 under Mono).
 */
#ifndef CWCONTROLS_H
#define CWCONTROLS_H

#include <stdint.h>

#ifdef __cplusplus
extern "C" {
#endif

#define CW_EXPORT __attribute__((visibility("default")))

typedef int32_t CWBOOL;     /* C# bool, marshalled as a 4-byte Win32 BOOL */
typedef uint16_t CWCHAR;    /* UTF-16 code unit (CharSet.Unicode / LPWStr) */

typedef struct { double x, y, z; } PNT3D;                       /* 24 bytes */
typedef struct { PNT3D minCorner, maxCorner; } CYBBOX;          /* 48 bytes */
/* Rigid-body transform: unit quaternion (vector part mU,mV,mW, scalar mS) and translation. */
typedef struct { double mU, mV, mW, mS; double mDx, mDy, mDz; } SCyRgdBdyTxf;   /* 56 bytes */

/* C# class (Sequential), passed [In, Out]; color = r | g<<8 | b<<16. */
typedef struct {
    int32_t hasPick;
    PNT3D   point;
    int32_t hasIntensity;
    double  intensity;
    int32_t hasColor;
    int32_t color;
} CYPICKPNT;

/* C# class (Sequential), passed [In, Out]. fieldOfView in radians (perspective);
   orthoHeight = model-units height of the view (orthographic). Pixel (0,0) is the top-left
   corner, y grows downwards. */
typedef struct {
    int32_t view;
    int32_t width;
    int32_t height;
    int32_t isPerspective;
    PNT3D   eye;
    PNT3D   viewDir;
    PNT3D   upDir;
    double  fieldOfView;
    double  orthoHeight;
} CYUPDATEVIEW;

typedef struct { double RecessDepth; int32_t ObjType; } CYWINDOWFITPARAM;        /* ObjType: 0 Window, 1 Door */
typedef struct {
    PNT3D LeftUpPoint, RightUpPoint, LeftDownPoint, RightDownPoint, Center;
    double Width, Height;
    int32_t OpenDirection;   /* 0 Undefined, 1 In, 2 Out */
    int32_t HingeSide;       /* 0 Undefined, 1 Left, 2 Right, 3 LeftAndRight */
} CYWINDOWINFO;                                                                  /* 144 bytes */

/* DCB_Data (CYINFODEF.cs, Pack=4, 272 bytes) and the document callback. */
#pragma pack(push, 4)
typedef struct {
    int32_t cbType;
    int32_t reserve4;
    int64_t arg;
    double  dlist[32];
} DCB_Data;
#pragma pack(pop)
typedef int32_t (*DocumentCallback)(int32_t cbType, DCB_Data *pDcbData);

/* CwApi_GetVariable ids the add-in uses (CwVar.WORLD_EXTENTS = 2, CwVar.BBOX_BIN = 3; VarType.cs). */
#define CWV_CONNECTION  1   /* uint16_t* (+ int length): the open project's file */
#define CWV_BBOX        2   /* CYBBOX*: box of all (transformed) points */
#define CWV_VBOX        3   /* CYBBOX*: box of the points passing the clipping */
#define CWV_SBOX        7   /* CYBBOX*: box of the points passing the clipping */
#define CWV_NPOINT      8   /* int32_t*: number of loaded points */
#define CWV_NVPOINT     9   /* int32_t*: number of points passing the clipping */
#define CWV_NPOINTALL  13   /* int64_t* (+ int iRef): render cap, 0 = no cap */

/* CwApi_QueryPropertyTypes bits (CwApi.eQueryPropFlags) and QueryCreate desiredTypes
   (CwApi.eQueryPusher); same values as PM.cs. */
#define CWQ_POINTS     1
#define CWQ_INTENSITY  2
#define CWQ_RGB        4
#define CWQ_NORMAL     8

/* Return codes. */
#define CW_OK              0
#define CW_FAIL            1
#define CW_SILENT_FAIL   100   /* grow/fit functions: "fail silently" */
#define CW_NOT_AVAILABLE  -1   /* native dialogs / viewers / servers that do not exist here */

/* A plain text point file is a local project: CwApi_ViewIsActive gives
   ActivePointCloudState.Cyclone (Enums.cs), CwApi_GetDetailedProjectType gives DProjectType.Cyclone
   (GammaM.cs); both give 0 when no project is open. */
#define CW_ACTIVE_LOCAL   1
#define CW_PROJECT_LOCAL  5

#ifdef __cplusplus
}
#endif
#endif
