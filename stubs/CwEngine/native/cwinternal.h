/*
 * Stand-in for the point-cloud engine CwControls.2022.dll: the engine's internal state and the
 * geometry helpers shared by the source files of libCwControls.so. Not part of the exported API.
 */
#ifndef CWINTERNAL_H
#define CWINTERNAL_H

#include "cwcontrols.h"
#include <stddef.h>
#include <pthread.h>

typedef struct { int id; const char *text; } CwRscEntry;
extern const CwRscEntry cw_rsc_table[];
extern const int cw_rsc_count;

/* ---- vector helpers ---- */
static inline PNT3D v3(double x, double y, double z) { PNT3D p; p.x = x; p.y = y; p.z = z; return p; }
static inline PNT3D vadd(PNT3D a, PNT3D b) { return v3(a.x + b.x, a.y + b.y, a.z + b.z); }
static inline PNT3D vsub(PNT3D a, PNT3D b) { return v3(a.x - b.x, a.y - b.y, a.z - b.z); }
static inline PNT3D vmul(PNT3D a, double s) { return v3(a.x * s, a.y * s, a.z * s); }
static inline double vdot(PNT3D a, PNT3D b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static inline PNT3D vcross(PNT3D a, PNT3D b)
{ return v3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
double vlen(PNT3D a);
PNT3D vunit(PNT3D a);                       /* zero vector stays zero */
PNT3D vperp(PNT3D n);                       /* some unit vector perpendicular to n */

/* ---- clipping ---- */
enum { CLIP_SLICE = 0, CLIP_SECTION = 1, CLIP_BOX = 2, CLIP_FENCE = 3 };
typedef struct {
    int type, enabled, inverse;
    double thickness;
    PNT3D c, n;                 /* slice / section: centre and unit normal */
    PNT3D p0, e[3];             /* limit box: corner and edge vectors */
    CYUPDATEVIEW cam;           /* fence: camera the polygon was drawn in */
    int op, npt; double *poly;  /* fence: operation (0 keep inside, 1 keep outside), pixel polygon */
} CwClip;

/* ---- views ---- */
typedef struct {
    int id, hasCam, density;
    CYUPDATEVIEW cam;
    /* render iterator */
    int iterActive; size_t iterPos; size_t iterStep;
    double planes[4 * 8]; int nPlane;
    double *bufXYZ; uint8_t *bufRGBA; int bufCap;
} CwView;

typedef struct {
    char *key;
    int kind;                   /* 0 int/bool, 1 double, 2 string */
    int ival; double dval; uint16_t *sval;
} CwPref;

typedef struct {
    pthread_mutex_t lock;
    int initialized;
    /* documents */
    int docs[256]; int ndocs; int activeDoc;
    DocumentCallback callback; void *callbackArg;
    /* project */
    int loaded; char path[4096]; int modified;
    size_t n; double *raw; double *xyz; float *inten; uint8_t *rgb; int hasInt, hasRgb; double intMax;
    SCyRgdBdyTxf txf;
    /* clipping */
    CwClip *clips; int nclip, capclip;
    int activeSlice;            /* index of the clipping slice used by ClipSliceForward/GetSlicePlane, -1 none */
    /* views */
    CwView *views; int nview, capview; int activeView;
    /* quick slice */
    int qsValid; PNT3D qsO, qsX, qsY, qsZ; double qsThick;
    int qsLast;                 /* the quick slice was set after the clipping slice: it is the active slice */
    /* display settings */
    int adobeColors, hspcFast, silhouette, visible, pickable, precisePick;
    int loadMax, displayMax, dynamicMax, defaultDensity;
    char colorMode[32];
    /* preferences */
    CwPref *prefs; int nprefs, capprefs;
    /* catalogues */
    int catType; uint16_t catStandard[256];
    int lastSteelValid, lastSteelSecType; uint16_t lastSteelCatalog[256]; double lastSteelHeight;
    /* TruSpace */
    int tsOpen, tsVisible; int tsSync[16]; double tsSyncParam[16];
    /* polyline tool */
    int plActive, plGrow, plSegType, plClosed, plN, plCap; PNT3D *plPts; int *plTypes;
    /* misc */
    int calls;                  /* native dialog / server calls recorded */
} CwEngine;

extern CwEngine cw;
void cw_lock(void);
void cw_unlock(void);
void cw_record(const char *what);              /* records a call whose real work does not exist here */
double cw_length_scale(void);                 /* internal units (feet) per metre */

/* points: transformed coordinates of point i and the clipping test */
static inline PNT3D cw_pt(size_t i) { return v3(cw.xyz[3 * i], cw.xyz[3 * i + 1], cw.xyz[3 * i + 2]); }
int cw_passes(size_t i);
void cw_apply_txf(void);                      /* recompute cw.xyz from cw.raw and cw.txf */
PNT3D txf_apply(const SCyRgdBdyTxf *t, PNT3D p);
PNT3D txf_rotate(const SCyRgdBdyTxf *t, PNT3D p);

/* cameras */
int cam_project(const CYUPDATEVIEW *c, PNT3D p, double *px, double *py, double *depth);
void cam_ray(const CYUPDATEVIEW *c, double px, double py, PNT3D *org, PNT3D *dir);
CwView *cw_view(int id, int create);
int poly_contains(const double *poly, int n, double x, double y);
/* indices of visible points whose projection in the camera of `view` lies in the pixel polygon */
size_t *cw_fence_points(int view, int npoint, const int *ptlist, size_t *count);

/* linear algebra / fits */
void eig_sym3(const double a[3][3], double val[3], PNT3D vec[3]);   /* ascending eigenvalues */
int fit_plane(const PNT3D *p, size_t n, PNT3D *c, PNT3D *nrm, double *rms);
int fit_line(const PNT3D *p, size_t n, PNT3D *c, PNT3D *dir);
int fit_circle2d(const double *xy, size_t n, double *cx, double *cy, double *r, double *rms);
int circum2d(double ax, double ay, double bx, double by, double cx, double cy, double *ox, double *oy, double *r);

/* misc helpers */
void u16_from_utf8(uint16_t *dst, int cap, const char *src);
void utf8_from_u16(char *dst, int cap, const uint16_t *src);
int u16_len(const uint16_t *s);
int cw_load_file(const char *path, double scale);
int cw_save_file(const char *path);
void cw_unload(void);

#endif
