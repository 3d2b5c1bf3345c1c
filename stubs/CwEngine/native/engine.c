/*
 * Stand-in for the point-cloud engine CwControls.2022.dll (built as libCwControls.so):
 * engine state, documents and projects, units, display settings, transforms, preferences,
 * catalogues, TruSpace, resources and memory, and the native dialogs (which do not exist here:
 * each records the call and answers CW_NOT_AVAILABLE).
 *
 * A project is a plain text point file: one point a line, "x y z", optionally followed by an
 * intensity and/or "r g b" (3 numbers: xyz; 4: xyz + intensity; 6: xyz + rgb; 7: xyz + intensity
 * + rgb). Coordinates are in the engine's internal length unit, feet (GetLengthScale gives feet
 * per metre). Blank lines and lines starting with '#' are skipped. Like the clippings, the cloud's
 * transform belongs to the open project: a project opens untransformed.
 * Where the real engine would show a file dialog (CwApi_LoadProjectEx/LoadProject with an empty
 * name, ImportModelSpaceView with a name that is no file, SaveProjectAs with an empty name) the file name
 * comes from the environment variable CW_PROJECT_FILE (open/import) or CW_PROJECT_SAVE_FILE
 * (save as); with neither, the call answers CW_NOT_AVAILABLE (the "cancelled" answer).
 * An open project is a local one: CwApi_ViewIsActive answers 1 (ActivePointCloudState.Cyclone).
 * CwApi_GetDetailedProjectType answers the DProjectType of the opened file's kind: .msp 1 (JSE),
 * .cp3 2 (BRIRIVO), .tsr 3 (R360), .msv 4 (CyENT), anything else 5 (Cyclone); the content is the
 * same text form whatever the kind. Both answer 0 with no project.
 * Catalogues: CW_CATALOG_DIR names the catalogue root, else "Catalogs" next to the library.
 * Recorded calls (native dialogs, viewers, servers) are printed to stderr when CW_ENGINE_LOG is set.
 */
#define _GNU_SOURCE
#include "cwinternal.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <ctype.h>
#include <errno.h>
#include <unistd.h>
#include <dirent.h>
#include <dlfcn.h>

CwEngine cw;
static pthread_once_t cw_once = PTHREAD_ONCE_INIT;

static void cw_init_once(void)
{
    pthread_mutexattr_t a;
    pthread_mutexattr_init(&a);
    pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&cw.lock, &a);
    cw.activeDoc = -1;
    cw.activeView = -1;
    cw.activeSlice = -1;
    cw.txf.mS = 1.0;
    cw.visible = cw.pickable = 1;
    cw.loadMax = 4 * 120 * 1048576; cw.displayMax = 120 * 1048576; cw.dynamicMax = 10 * 1048576;
    cw.defaultDensity = 2;
    strcpy(cw.colorMode, "rgb");
    cw.qsThick = 0.1 * cw_length_scale();
    cw.catType = -1;
}

void cw_lock(void) { pthread_once(&cw_once, cw_init_once); pthread_mutex_lock(&cw.lock); }
void cw_unlock(void) { pthread_mutex_unlock(&cw.lock); }

void cw_record(const char *what)
{
    cw.calls++;
    if (getenv("CW_ENGINE_LOG"))
        fprintf(stderr, "CwControls: %s (not available)\n", what);
}

double cw_length_scale(void) { return 1.0 / 0.3048; }

/* ---- vectors ---- */
double vlen(PNT3D a) { return sqrt(vdot(a, a)); }
PNT3D vunit(PNT3D a) { double l = vlen(a); return l > 0 ? vmul(a, 1.0 / l) : a; }
PNT3D vperp(PNT3D n)
{
    PNT3D a = fabs(n.x) < 0.9 ? v3(1, 0, 0) : v3(0, 1, 0);
    return vunit(vcross(n, a));
}

/* ---- strings ---- */
int u16_len(const uint16_t *s) { int n = 0; if (s) while (s[n]) n++; return n; }

void u16_from_utf8(uint16_t *dst, int cap, const char *src)
{
    int k = 0;
    const unsigned char *s = (const unsigned char *)src;
    if (cap <= 0) return;
    while (s && *s && k < cap - 1) {
        unsigned c = *s++;
        if (c >= 0xC0 && c < 0xE0 && *s) c = ((c & 0x1F) << 6) | (*s++ & 0x3F);
        else if (c >= 0xE0 && c < 0xF0 && s[0] && s[1]) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xF0 && s[0] && s[1] && s[2]) { c = '?'; s += 3; }
        dst[k++] = (uint16_t)c;
    }
    dst[k] = 0;
}

void utf8_from_u16(char *dst, int cap, const uint16_t *src)
{
    int k = 0;
    if (cap <= 0) return;
    while (src && *src && k < cap - 4) {
        unsigned c = *src++;
        if (c < 0x80) dst[k++] = (char)c;
        else if (c < 0x800) { dst[k++] = (char)(0xC0 | (c >> 6)); dst[k++] = (char)(0x80 | (c & 0x3F)); }
        else { dst[k++] = (char)(0xE0 | (c >> 12)); dst[k++] = (char)(0x80 | ((c >> 6) & 0x3F)); dst[k++] = (char)(0x80 | (c & 0x3F)); }
    }
    dst[k] = 0;
}

/* ---- transform ---- */
PNT3D txf_rotate(const SCyRgdBdyTxf *t, PNT3D p)
{
    /* v' = v + 2 s (q x v) + 2 q x (q x v), with q = (mU, mV, mW), s = mS (unit quaternion) */
    PNT3D q = v3(t->mU, t->mV, t->mW);
    double s = t->mS;
    double l = sqrt(vdot(q, q) + s * s);
    if (l > 0 && fabs(l - 1.0) > 1e-12) { q = vmul(q, 1.0 / l); s /= l; }
    if (l == 0) return p;
    PNT3D c = vcross(q, p);
    return vadd(p, vadd(vmul(c, 2 * s), vmul(vcross(q, c), 2)));
}

PNT3D txf_apply(const SCyRgdBdyTxf *t, PNT3D p) { return vadd(txf_rotate(t, p), v3(t->mDx, t->mDy, t->mDz)); }

void cw_apply_txf(void)
{
    for (size_t i = 0; i < cw.n; i++) {
        PNT3D p = txf_apply(&cw.txf, v3(cw.raw[3 * i], cw.raw[3 * i + 1], cw.raw[3 * i + 2]));
        cw.xyz[3 * i] = p.x; cw.xyz[3 * i + 1] = p.y; cw.xyz[3 * i + 2] = p.z;
    }
}

/* ---- project files ---- */
void cw_unload(void)
{
    free(cw.raw); free(cw.xyz); free(cw.inten); free(cw.rgb);
    cw.raw = cw.xyz = NULL; cw.inten = NULL; cw.rgb = NULL;
    cw.n = 0; cw.hasInt = cw.hasRgb = 0; cw.intMax = 0;
    cw.loaded = 0; cw.path[0] = 0; cw.modified = 0;
    for (int i = 0; i < cw.nclip; i++) free(cw.clips[i].poly);
    cw.nclip = 0; cw.activeSlice = -1;
    cw.qsValid = 0;
    memset(&cw.txf, 0, sizeof cw.txf); cw.txf.mS = 1.0;
    for (int i = 0; i < cw.nview; i++) cw.views[i].iterActive = 0;
}

int cw_load_file(const char *path, double scale)
{
    FILE *f = fopen(path, "r");
    if (!f) return CW_FAIL;
    size_t cap = 1024, n = 0;
    double *raw = malloc(cap * 3 * sizeof(double));
    float *inten = malloc(cap * sizeof(float));
    uint8_t *rgb = malloc(cap * 3);
    int hasInt = 0, hasRgb = 0;
    double intMax = 0;
    char line[1024];
    while (fgets(line, sizeof line, f)) {
        char *s = line;
        while (isspace((unsigned char)*s)) s++;
        if (!*s || *s == '#') continue;
        double v[8]; int k = 0;
        char *e;
        while (k < 8) {
            while (*s == ',' || isspace((unsigned char)*s)) s++;
            if (!*s) break;
            double d = strtod(s, &e);
            if (e == s) break;
            v[k++] = d; s = e;
        }
        if (k < 3) continue;
        if (n == cap) {
            cap *= 2;
            raw = realloc(raw, cap * 3 * sizeof(double));
            inten = realloc(inten, cap * sizeof(float));
            rgb = realloc(rgb, cap * 3);
        }
        raw[3 * n] = v[0] * scale; raw[3 * n + 1] = v[1] * scale; raw[3 * n + 2] = v[2] * scale;
        inten[n] = 0; rgb[3 * n] = rgb[3 * n + 1] = rgb[3 * n + 2] = 0;
        if (k == 4 || k >= 7) { inten[n] = (float)v[3]; hasInt = 1; if (v[3] > intMax) intMax = v[3]; }
        if (k == 6 || k >= 7) {
            int o = k == 6 ? 3 : 4;
            for (int j = 0; j < 3; j++) { double c = v[o + j]; rgb[3 * n + j] = (uint8_t)(c < 0 ? 0 : c > 255 ? 255 : c); }
            hasRgb = 1;
        }
        n++;
    }
    fclose(f);
    cw_unload();
    cw.raw = raw; cw.inten = inten; cw.rgb = rgb; cw.n = n;
    cw.xyz = malloc((n ? n : 1) * 3 * sizeof(double));
    cw.hasInt = hasInt; cw.hasRgb = hasRgb; cw.intMax = intMax;
    cw_apply_txf();
    cw.loaded = 1;
    snprintf(cw.path, sizeof cw.path, "%s", path);
    return CW_OK;
}

int cw_save_file(const char *path)
{
    FILE *f = fopen(path, "w");
    if (!f) return CW_FAIL;
    for (size_t i = 0; i < cw.n; i++) {
        fprintf(f, "%.17g %.17g %.17g", cw.raw[3 * i], cw.raw[3 * i + 1], cw.raw[3 * i + 2]);
        if (cw.hasInt) fprintf(f, " %.9g", cw.inten[i]);
        if (cw.hasRgb) fprintf(f, " %d %d %d", cw.rgb[3 * i], cw.rgb[3 * i + 1], cw.rgb[3 * i + 2]);
        fputc('\n', f);
    }
    int bad = ferror(f);
    if (fclose(f) != 0 || bad) return CW_FAIL;
    snprintf(cw.path, sizeof cw.path, "%s", path);
    cw.modified = 0;
    return CW_OK;
}

/* file name from the argument, else from the environment variable `env` */
static int pick_file(const uint16_t *arg, const char *env, char *out, int cap)
{
    if (arg && arg[0]) { utf8_from_u16(out, cap, arg); return 1; }
    const char *e = getenv(env);
    if (e && *e) { snprintf(out, cap, "%s", e); return 1; }
    return 0;
}

/* the last error's text (CwApi_GetLastError) */
static uint16_t lastError[600];
static void set_error(const char *msg, const char *arg)
{
    char buf[600];
    snprintf(buf, sizeof buf, "%.80s%.500s", msg, arg ? arg : "");
    u16_from_utf8(lastError, 600, buf);
}
CW_EXPORT void *CwApi_GetLastError(void) { return lastError; }

static int load_named(const uint16_t *filename, double scale)
{
    char path[4096];
    if (!pick_file(filename, "CW_PROJECT_FILE", path, sizeof path)) {
        cw_record("project file dialog");
        set_error("No project file given (CW_PROJECT_FILE is not set).", NULL);
        return CW_NOT_AVAILABLE;
    }
    int r = cw_load_file(path, scale);
    if (r != CW_OK) set_error("Cannot read the point file ", path);
    return r;
}

/* ---- start-up ---- */
CW_EXPORT int32_t CwApi_Initialize(void) { cw_lock(); cw.initialized = 1; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_InitializeEx(CWBOOL silent) { (void)silent; return CwApi_Initialize(); }
CW_EXPORT int32_t CwApi_Uninitialize(void)
{
    cw_lock();
    cw_unload();
    cw.ndocs = 0; cw.activeDoc = -1; cw.callback = NULL; cw.initialized = 0;
    cw_unlock();
    return CW_OK;
}
static uint16_t productName[128], productVersion[64];
static int productBuild;
CW_EXPORT int32_t CwApi_InitProductName(const uint16_t *name)
{ cw_lock(); productName[0] = 0; if (name) { int n = u16_len(name); if (n > 127) n = 127; memcpy(productName, name, n * 2); productName[n] = 0; } cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_InitProductVersion(const uint16_t *ver)
{ cw_lock(); productVersion[0] = 0; if (ver) { int n = u16_len(ver); if (n > 63) n = 63; memcpy(productVersion, ver, n * 2); productVersion[n] = 0; } cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_InitProductBuildNumber(int32_t build) { productBuild = build; return CW_OK; }
CW_EXPORT int32_t CwApi_LaunchAboutDialog(void) { cw_lock(); cw_record("LaunchAboutDialog"); cw_unlock(); return CW_NOT_AVAILABLE; }

/* ---- documents ---- */
static int doc_index(int id) { for (int i = 0; i < cw.ndocs; i++) if (cw.docs[i] == id) return i; return -1; }

CW_EXPORT int32_t CwApi_CreateDocument(int32_t docID)
{
    cw_lock();
    int r = CW_OK;
    if (doc_index(docID) < 0) {
        if (cw.ndocs < (int)(sizeof cw.docs / sizeof cw.docs[0])) cw.docs[cw.ndocs++] = docID;
        else r = CW_FAIL;
    }
    if (r == CW_OK && cw.activeDoc < 0) cw.activeDoc = docID;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_CreateDocumentEx(int32_t docID, const uint16_t *types) { (void)types; return CwApi_CreateDocument(docID); }
CW_EXPORT int32_t CwApi_ActivateDocument(int32_t docID)
{
    cw_lock();
    int r = doc_index(docID) >= 0 ? (cw.activeDoc = docID, CW_OK) : CW_FAIL;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_CloseDocument(int32_t docID)
{
    cw_lock();
    int i = doc_index(docID), r = CW_FAIL;
    if (i >= 0) {
        cw.docs[i] = cw.docs[--cw.ndocs];
        if (cw.activeDoc == docID) { cw.activeDoc = cw.ndocs ? cw.docs[0] : -1; cw_unload(); }
        r = CW_OK;
    }
    cw_unlock();
    return r;
}
/* the id itself when it names an open document (or any id while a project is loaded), else -1 */
CW_EXPORT int32_t CwApi_GetDocument(int32_t id)
{
    cw_lock();
    int r = (doc_index(id) >= 0 || cw.loaded) ? id : -1;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_SetDocumentCallback(DocumentCallback cb, void *arg)
{ cw_lock(); cw.callback = cb; cw.callbackArg = arg; cw_unlock(); return CW_OK; }
/* hands the record to the registered callback and returns its answer (-1 = unprocessed) */
CW_EXPORT int32_t CwApi_PostDocumentCallback(DCB_Data *data)
{
    cw_lock();
    DocumentCallback cb = cw.callback;
    cw_unlock();
    if (!cb || !data) return -1;
    return cb(data->cbType, data);
}

/* ---- projects ---- */
CW_EXPORT int32_t CwApi_ViewIsActive(void) { cw_lock(); int r = cw.loaded ? CW_ACTIVE_LOCAL : 0; cw_unlock(); return r; }
CW_EXPORT int32_t CwApi_GetDetailedProjectType(void)
{
    static const char *kinds[] = { ".msp", ".cp3", ".tsr", ".msv" };
    cw_lock();
    int r = cw.loaded ? CW_PROJECT_LOCAL : 0;
    const char *dot = strrchr(cw.path, '.');
    for (int i = 0; r && dot && i < 4; i++)
        if (strcasecmp(dot, kinds[i]) == 0) r = i + 1;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_GetDetailedProjectTypeEx(int32_t *containsJS)
{ if (containsJS) *containsJS = 0; return CwApi_GetDetailedProjectType(); }

CW_EXPORT int32_t CwApi_LoadProjectEx(CWBOOL interactive, const uint16_t *filename)
{
    (void)interactive;
    cw_lock();
    int r = load_named(filename, 1.0);
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_LoadProject(const uint16_t *filename) { return CwApi_LoadProjectEx(0, filename); }

/* saves to the given name, or to the project's own file when the name is empty */
CW_EXPORT int32_t CwApi_SaveProject(const uint16_t *filename)
{
    cw_lock();
    int r = CW_FAIL;
    if (cw.loaded) {
        char path[4096];
        if (filename && filename[0]) utf8_from_u16(path, sizeof path, filename);
        else snprintf(path, sizeof path, "%s", cw.path);
        r = cw_save_file(path);
    }
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_SaveProjectAs(const uint16_t *defaultFilename, uint16_t *outputFilename)
{
    cw_lock();
    int r = CW_FAIL;
    if (outputFilename) outputFilename[0] = 0;
    if (cw.loaded) {
        char path[4096];
        if (!pick_file(defaultFilename, "CW_PROJECT_SAVE_FILE", path, sizeof path)) {
            cw_record("SaveProjectAs file dialog");
            r = CW_NOT_AVAILABLE;
        } else {
            r = cw_save_file(path);
            if (r == CW_OK && outputFilename) u16_from_utf8(outputFilename, 512, path);
        }
    }
    cw_unlock();
    return r;
}
/* 0: the project may be closed (closing the document closes it). There is no save prompt here:
   unsaved changes (a changed transform) are recorded and dropped. */
CW_EXPORT int32_t CwApi_VerifyCloseProject(CWBOOL allowCancel)
{
    (void)allowCancel;
    cw_lock();
    if (cw.loaded && cw.modified) cw_record("VerifyCloseProject save prompt");
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_CanForceCloseProject(void) { cw_lock(); int r = cw.loaded ? 1 : 0; cw_unlock(); return r; }

/* imports a point file: `name` when it names an existing file, else (an extension filter or
   nothing: the real engine's file dialog) CW_PROJECT_FILE; *pScale > 0 scales the file's
   coordinates, and the scale used and the current transform are written back */
CW_EXPORT int32_t CwApi_ImportModelSpaceView(const uint16_t *name, double *pScale, SCyRgdBdyTxf *pTxf)
{
    char path[4096] = "";
    if (name) utf8_from_u16(path, sizeof path, name);
    cw_lock();
    double scale = (pScale && *pScale > 0) ? *pScale : 1.0;
    int r = (path[0] && access(path, R_OK) == 0) ? cw_load_file(path, scale) : load_named(NULL, scale);
    if (r == CW_OK) {
        if (pScale) *pScale = scale;
        if (pTxf) *pTxf = cw.txf;
    }
    cw_unlock();
    return r;
}
/* aligning the cloud to a model file needs the engine's model registration, which is not here */
CW_EXPORT int32_t CwApi_AlignPcToModelFile(const uint16_t *coeFile, SCyRgdBdyTxf *pTxf)
{
    (void)coeFile;
    cw_lock();
    if (pTxf) *pTxf = cw.txf;
    cw_record("AlignPcToModelFile");
    set_error("Model alignment is not available.", NULL);
    cw_unlock();
    return CW_NOT_AVAILABLE;
}
CW_EXPORT int32_t CwApi_ConnectServer(int32_t iType, const uint16_t *server, int32_t port, uint16_t *errorMsg)
{
    (void)iType; (void)server; (void)port;
    cw_lock(); cw_record("ConnectServer"); cw_unlock();
    if (errorMsg) u16_from_utf8(errorMsg, 512, "No point-cloud server is available.");
    return CW_NOT_AVAILABLE;
}

/* ---- units ---- */
CW_EXPORT double CwApi_GetLengthScale(void) { return cw_length_scale(); }
/* display unit per metre: CW_DISPLAY_SCALE (e.g. 1000 for millimetres), metres by default */
CW_EXPORT double CwApi_GetDisplayScale(void)
{
    const char *e = getenv("CW_DISPLAY_SCALE");
    double d = e ? atof(e) : 0;
    return d > 0 ? d : 1.0;
}

/* ---- display settings ---- */
CW_EXPORT CWBOOL CwApi_SetUsingAdobeColors(CWBOOL b) { cw_lock(); int old = cw.adobeColors; cw.adobeColors = b != 0; cw_unlock(); return old; }
CW_EXPORT void CwApi_SetHSPCFastPointListMode(CWBOOL b) { cw_lock(); cw.hspcFast = b != 0; cw_unlock(); }
CW_EXPORT CWBOOL CwApi_GetHSPCFastPointListMode(void) { cw_lock(); int r = cw.hspcFast; cw_unlock(); return r; }
CW_EXPORT int32_t CwApi_SetColorMode(const uint16_t *mode)
{
    char m[32];
    utf8_from_u16(m, sizeof m, mode);
    for (char *p = m; *p; p++) *p = (char)tolower((unsigned char)*p);
    if (strcmp(m, "rgb") && strcmp(m, "grayscale") && strcmp(m, "intensity")) return CW_FAIL;
    cw_lock(); strcpy(cw.colorMode, m); cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_GetDensityLevel(int32_t view, int32_t *level)
{
    cw_lock();
    int r = CW_OK;
    if (view == -1) *level = cw.defaultDensity;
    else { CwView *v = cw_view(view, 0); if (v) *level = v->density; else r = CW_FAIL; }
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_SetDensityLevel(int32_t view, int32_t level)
{
    if (level < 0 || level > 4) return CW_FAIL;
    cw_lock();
    int r = CW_OK;
    if (view == -1) {
        cw.defaultDensity = level;
        for (int i = 0; i < cw.nview; i++) cw.views[i].density = level;
    } else { CwView *v = cw_view(view, 0); if (v) v->density = level; else r = CW_FAIL; }
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_GetLoadMax(int32_t *loadMax, int32_t *displayMax, int32_t *dynamicMax)
{ cw_lock(); *loadMax = cw.loadMax; *displayMax = cw.displayMax; *dynamicMax = cw.dynamicMax; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_SetLoadMax(int32_t loadMax, int32_t displayMax, int32_t dynamicMax)
{
    if (loadMax <= 0 || displayMax <= 0 || dynamicMax <= 0) return CW_FAIL;
    cw_lock(); cw.loadMax = loadMax; cw.displayMax = displayMax; cw.dynamicMax = dynamicMax; cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_GetPickVisible(CWBOOL *visible, CWBOOL *pickable)
{ cw_lock(); *visible = cw.visible; *pickable = cw.pickable; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_PutPickVisible(CWBOOL visible, CWBOOL pickable)
{ cw_lock(); cw.visible = visible != 0; cw.pickable = pickable != 0; cw_unlock(); return CW_OK; }
/* silhouettes need normals; a point file has none */
CW_EXPORT int32_t CwApi_SupportSilhouette(void) { return 0; }
CW_EXPORT int32_t CwApi_GetSilhouetteMode(void) { cw_lock(); int r = cw.silhouette; cw_unlock(); return r; }
CW_EXPORT int32_t CwApi_SetSilhouetteMode(int32_t use) { cw_lock(); cw.silhouette = use != 0; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_SetPrecisePick(CWBOOL b) { cw_lock(); cw.precisePick = b != 0; cw_unlock(); return CW_OK; }

/* ---- native dialogs and viewers: not available here ---- */
#define NOT_AVAILABLE(name) do { cw_lock(); cw_record(name); cw_unlock(); return CW_NOT_AVAILABLE; } while (0)
CW_EXPORT int32_t CwApi_LaunchClippingDialogEx(CWBOOL a, CWBOOL b) { (void)a; (void)b; NOT_AVAILABLE("LaunchClippingDialogEx"); }
CW_EXPORT int32_t CwApi_LaunchColorMapDialogEx(CWBOOL lite) { (void)lite; NOT_AVAILABLE("LaunchColorMapDialogEx"); }
CW_EXPORT int32_t CwApi_LaunchTruSpaceSyncDialogEx(CWBOOL hide, int32_t mask) { (void)hide; (void)mask; NOT_AVAILABLE("LaunchTruSpaceSyncDialogEx"); }
CW_EXPORT int32_t CwApi_LaunchScanWorldExplorerDialogEx(CWBOOL a, CWBOOL b, CWBOOL c) { (void)a; (void)b; (void)c; NOT_AVAILABLE("LaunchScanWorldExplorerDialogEx"); }
CW_EXPORT int32_t CwApi_LaunchPointSourceManagerDialog(void) { NOT_AVAILABLE("LaunchPointSourceManagerDialog"); }
CW_EXPORT int32_t CwApi_LaunchClashManagerDialog(void) { NOT_AVAILABLE("LaunchClashManagerDialog"); }
CW_EXPORT int32_t CwApi_LaunchManageConnections(int32_t t) { (void)t; NOT_AVAILABLE("LaunchManageConnections"); }
CW_EXPORT int32_t CwApi_LaunchOthoImageDialog(int32_t view, int32_t n, const int32_t *pts, const PNT3D *ucs)
{ (void)view; (void)n; (void)pts; (void)ucs; NOT_AVAILABLE("LaunchOthoImageDialog"); }
CW_EXPORT int32_t CwApi_LaunchFloorFlatnessDialog(void) { NOT_AVAILABLE("LaunchFloorFlatnessDialog"); }
CW_EXPORT int32_t CwApi_LaunchFloorPlanner(void) { NOT_AVAILABLE("LaunchFloorPlanner"); }
CW_EXPORT int32_t CwApi_LaunchPipeModeler(int32_t view) { (void)view; NOT_AVAILABLE("LaunchPipeModeler"); }
CW_EXPORT int32_t CwApi_LaunchSmartView(void) { NOT_AVAILABLE("LaunchSmartView"); }
/* there are no native dialogs to post to */
CW_EXPORT int32_t CwApi_PostMessageToDialogs(int32_t message) { (void)message; NOT_AVAILABLE("PostMessageToDialogs"); }
CW_EXPORT int32_t CwUtil_RepeatInformation(const uint16_t *dotcontrol, const uint16_t *format)
{ (void)dotcontrol; (void)format; NOT_AVAILABLE("RepeatInformation"); }
/* the va_list image is not read: a Windows-style list differs from the native one */
CW_EXPORT int32_t CwApi_DefectReportV(const uint16_t *extra, void *ap) { (void)extra; (void)ap; NOT_AVAILABLE("DefectReportV"); }

/* ---- TruSpace: there is no panorama viewer; the state stays "closed" ---- */
CW_EXPORT int32_t CwApi_TruSpaceOpen(PNT3D *point) { (void)point; NOT_AVAILABLE("TruSpaceOpen"); }
CW_EXPORT int32_t CwApi_TruSpaceClose(void) { cw_lock(); cw.tsOpen = cw.tsVisible = 0; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_TruSpaceGetVisible(int32_t *isOpen, int32_t *isVisible)
{ cw_lock(); if (isOpen) *isOpen = cw.tsOpen; if (isVisible) *isVisible = cw.tsVisible; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_TruSpaceSetVisible(int32_t visible) { cw_lock(); cw.tsVisible = cw.tsOpen ? visible : 0; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_TruSpaceSetSyncState(int32_t what, int32_t state, double param)
{
    if (what < 0 || what >= 16) return CW_FAIL;
    cw_lock(); cw.tsSync[what] = state; cw.tsSyncParam[what] = param; cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_TruSpaceGetSyncState(int32_t what, int32_t *state, double *param)
{
    if (what < 0 || what >= 16) return CW_FAIL;
    cw_lock(); if (state) *state = cw.tsSync[what]; if (param) *param = cw.tsSyncParam[what]; cw_unlock();
    return CW_OK;
}

/* ---- point-cloud transform ---- */
CW_EXPORT int32_t SCyRgdBdyTxf_Multiply(SCyRgdBdyTxf *A, SCyRgdBdyTxf *B)
{
    /* A = A o B: qA <- qA qB, tA <- tA + R(qA) tB */
    SCyRgdBdyTxf a = *A, b = *B;
    PNT3D t = vadd(v3(a.mDx, a.mDy, a.mDz), txf_rotate(&a, v3(b.mDx, b.mDy, b.mDz)));
    PNT3D qa = v3(a.mU, a.mV, a.mW), qb = v3(b.mU, b.mV, b.mW);
    PNT3D q = vadd(vadd(vmul(qb, a.mS), vmul(qa, b.mS)), vcross(qa, qb));
    A->mS = a.mS * b.mS - vdot(qa, qb);
    A->mU = q.x; A->mV = q.y; A->mW = q.z;
    A->mDx = t.x; A->mDy = t.y; A->mDz = t.z;
    return CW_OK;
}
CW_EXPORT int32_t CwApi_GetTransformation(SCyRgdBdyTxf *t) { cw_lock(); *t = cw.txf; cw_unlock(); return CW_OK; }
/* bApplyClipping: the clippings move with the cloud (they are re-expressed by the change of
   transform); otherwise they stay where they are in space */
CW_EXPORT int32_t CwApi_SetTransformation(SCyRgdBdyTxf *t, CWBOOL applyClipping)
{
    double l = sqrt(t->mU * t->mU + t->mV * t->mV + t->mW * t->mW + t->mS * t->mS);
    if (!(l > 0) || !isfinite(t->mDx + t->mDy + t->mDz)) return CW_FAIL;
    cw_lock();
    SCyRgdBdyTxf old = cw.txf, nw = *t;
    nw.mU /= l; nw.mV /= l; nw.mW /= l; nw.mS /= l;
    if (applyClipping) {
        /* delta = new o old^-1 */
        SCyRgdBdyTxf inv = { -old.mU, -old.mV, -old.mW, old.mS, 0, 0, 0 };
        PNT3D ti = vmul(txf_rotate(&inv, v3(old.mDx, old.mDy, old.mDz)), -1);
        inv.mDx = ti.x; inv.mDy = ti.y; inv.mDz = ti.z;
        SCyRgdBdyTxf d = nw;
        SCyRgdBdyTxf_Multiply(&d, &inv);
        for (int i = 0; i < cw.nclip; i++) {
            CwClip *c = &cw.clips[i];
            c->c = txf_apply(&d, c->c); c->n = txf_rotate(&d, c->n);
            c->p0 = txf_apply(&d, c->p0);
            for (int k = 0; k < 3; k++) c->e[k] = txf_rotate(&d, c->e[k]);
        }
    }
    cw.txf = nw;
    cw_apply_txf();
    cw.modified = 1;
    cw_unlock();
    return CW_OK;
}

/* ---- preferences (in memory; lengths stored in metres) ---- */
static CwPref *pref_find(const char *key, int create)
{
    for (int i = 0; i < cw.nprefs; i++) if (!strcmp(cw.prefs[i].key, key)) return &cw.prefs[i];
    if (!create) return NULL;
    if (cw.nprefs == cw.capprefs) {
        cw.capprefs = cw.capprefs ? cw.capprefs * 2 : 16;
        cw.prefs = realloc(cw.prefs, cw.capprefs * sizeof(CwPref));
    }
    CwPref *p = &cw.prefs[cw.nprefs++];
    memset(p, 0, sizeof *p);
    p->key = strdup(key);
    return p;
}
/* defaults mirror the add-in's fit parameters (metres) */
static double pref_default_double(const char *key)
{
    if (!strcmp(key, "scannerError")) return 0.006;
    if (!strcmp(key, "curveAccuracy")) return 0.05;
    if (!strcmp(key, "intersectTol")) return 0.001;
    return 0;
}
CW_EXPORT CWBOOL CwPrefs_GetValueAsBool(const char *key)
{ cw_lock(); CwPref *p = key ? pref_find(key, 0) : NULL; int r = p ? (p->kind == 1 ? p->dval != 0 : p->ival != 0) : 0; cw_unlock(); return r; }
CW_EXPORT int32_t CwPrefs_GetValueAsInt(const char *key)
{ cw_lock(); CwPref *p = key ? pref_find(key, 0) : NULL; int r = p ? (p->kind == 1 ? (int)p->dval : p->ival) : 0; cw_unlock(); return r; }
CW_EXPORT double CwPrefs_GetValueAsDouble(const char *key, CWBOOL unitless)
{
    cw_lock();
    CwPref *p = key ? pref_find(key, 0) : NULL;
    double d = p ? (p->kind == 1 ? p->dval : p->ival) : (key ? pref_default_double(key) : 0);
    cw_unlock();
    return unitless ? d : d * cw_length_scale();
}
CW_EXPORT void *CwPrefs_GetValueAsString(const char *key)
{
    static const uint16_t empty[1] = { 0 };
    cw_lock();
    CwPref *p = key ? pref_find(key, 0) : NULL;
    const uint16_t *r = (p && p->sval) ? p->sval : empty;
    cw_unlock();
    return (void *)r;
}
CW_EXPORT int32_t CwPrefs_SetValueAsBool(const char *key, CWBOOL v)
{ if (!key) return CW_FAIL; cw_lock(); CwPref *p = pref_find(key, 1); p->kind = 0; p->ival = v != 0; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwPrefs_SetValueAsInt(const char *key, int32_t v)
{ if (!key) return CW_FAIL; cw_lock(); CwPref *p = pref_find(key, 1); p->kind = 0; p->ival = v; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwPrefs_SetValueAsDouble(const char *key, double v, CWBOOL unitless)
{
    if (!key) return CW_FAIL;
    cw_lock(); CwPref *p = pref_find(key, 1); p->kind = 1; p->dval = unitless ? v : v / cw_length_scale(); cw_unlock();
    return CW_OK;
}
/* the string stays owned by the engine (the old buffer of a key is kept: callers may hold it) */
CW_EXPORT int32_t CwPrefs_SetValueAsString(const char *key, const uint16_t *v)
{
    if (!key) return CW_FAIL;
    cw_lock();
    CwPref *p = pref_find(key, 1);
    int n = u16_len(v);
    uint16_t *s = malloc((n + 1) * 2);
    if (n) memcpy(s, v, n * 2);
    s[n] = 0;
    p->kind = 2; p->sval = s;
    cw_unlock();
    return CW_OK;
}

/* ---- resources, memory, files ---- */
static uint16_t **rscCache;
CW_EXPORT void *CwUtil_RscGetString(int32_t id)
{
    static const uint16_t unknown[] = { '?', 0 };
    int lo = 0, hi = cw_rsc_count - 1;
    cw_lock();
    if (!rscCache) rscCache = calloc(cw_rsc_count, sizeof(uint16_t *));
    void *r = (void *)unknown;
    while (lo <= hi) {
        int mid = (lo + hi) / 2;
        if (cw_rsc_table[mid].id == id) {
            if (!rscCache[mid]) {
                int n = (int)strlen(cw_rsc_table[mid].text) + 1;
                rscCache[mid] = malloc(n * 2);
                u16_from_utf8(rscCache[mid], n, cw_rsc_table[mid].text);
            }
            r = rscCache[mid];
            break;
        }
        if (cw_rsc_table[mid].id < id) lo = mid + 1; else hi = mid - 1;
    }
    cw_unlock();
    return r;
}
CW_EXPORT void *CwUtil_AllocMem(int32_t size) { return size > 0 ? malloc((size_t)size) : NULL; }
CW_EXPORT void CwUtil_FreeMem(void **p) { if (p) { free(*p); *p = NULL; } }
/* creates a unique empty file `prefix`XXXXXX in `path` (or $TMPDIR, /tmp); fn holds 512 chars */
CW_EXPORT int32_t CwUtil_GetTempFileName(const uint16_t *path, const uint16_t *prefix, uint16_t *fn)
{
    char dir[2048], pre[256], name[2400];
    utf8_from_u16(dir, sizeof dir, path);
    utf8_from_u16(pre, sizeof pre, prefix);
    if (!dir[0]) { const char *t = getenv("TMPDIR"); snprintf(dir, sizeof dir, "%s", t && *t ? t : "/tmp"); }
    snprintf(name, sizeof name, "%s/%sXXXXXX", dir, pre);
    int fd = mkstemp(name);
    if (fd < 0) { if (fn) fn[0] = 0; return CW_FAIL; }
    close(fd);
    if (fn) u16_from_utf8(fn, 512, name);
    return CW_OK;
}

/* ---- catalogues ----
   Root: CW_CATALOG_DIR, else the folder "Catalogs" next to libCwControls.so. Standards are the
   files of a type's folder: type 0 "Pipe", 4 "Flange - Blind", 5 "Flange - Necked", steel
   section type n "Steel - <type name>" (the layout the add-in's steel import reads too). A
   standard file is the add-in's catalogue form: ";;UNIT=in|mm|m|ft", ";;COLUMNS=Name,<sizes>",
   then rows "item,size,...". CwApi_LastCatalogSpec gives the row whose key size is nearest to
   the given one (pipe "OD", flange "Flange Diameter", steel width "bf"/"b"/"hl", for steel also
   the last fit's height "d"/"h"/"vl"), from the steel catalogue GrowSteel was given, else the
   standard CatalogSetStandard chose. */
static const char *cat_root(void)
{
    static char lib[2048];
    const char *e = getenv("CW_CATALOG_DIR");
    if (e && *e) return e;
    if (!lib[0]) {
        Dl_info info;
        if (dladdr((void *)cat_root, &info) && info.dli_fname) {
            snprintf(lib, sizeof lib, "%s", info.dli_fname);
            char *slash = strrchr(lib, '/');
            if (slash) strcpy(slash, "/Catalogs"); else strcpy(lib, "Catalogs");
        } else strcpy(lib, "Catalogs");
    }
    return lib;
}
static void cat_folder(int type, char *out, int cap)
{
    const char *sub = type == 4 ? "Flange - Blind" : type == 5 ? "Flange - Necked" : "Pipe";
    snprintf(out, cap, "%s/%s", cat_root(), sub);
}
CW_EXPORT int32_t CwApi_GetCatalogPath(uint16_t *path, int32_t maxlen)
{
    if (!path || maxlen <= 0) return CW_FAIL;
    u16_from_utf8(path, maxlen, cat_root());
    return CW_OK;
}
static void steel_folder(int secType, char *out, int cap)
{
    static const char *names[] = { "Wide Flange", "Tee", "Channel", "Rectangular Tube", "Angle" };
    snprintf(out, cap, "%s/Steel - %s", cat_root(), names[secType >= 0 && secType <= 4 ? secType : 3]);
}
CW_EXPORT int32_t CwApi_GetSteelCatalogPath(int32_t secType, uint16_t *path, int32_t maxlen)
{
    if (!path || maxlen <= 0) return CW_FAIL;
    char p[2400];
    steel_folder(secType, p, sizeof p);
    u16_from_utf8(path, maxlen, p);
    return CW_OK;
}
/* the list is always a valid (possibly empty) block: the caller reads it before the result */
CW_EXPORT int32_t CwApi_CatalogGetStandards(int32_t catType, void **standards)
{
    char folder[2048];
    size_t cap = 256, len = 0;
    uint16_t *buf = malloc(cap * 2);
    buf[0] = buf[1] = 0;
    *standards = buf;
    if (!cat_root()) return CW_FAIL;
    cat_folder(catType, folder, sizeof folder);
    DIR *d = opendir(folder);
    if (!d) return CW_FAIL;
    struct dirent *e;
    while ((e = readdir(d))) {
        if (e->d_name[0] == '.') continue;
        size_t n = strlen(e->d_name) + 1;
        while (len + n + 1 > cap) { cap *= 2; buf = realloc(buf, cap * 2); }
        u16_from_utf8(buf + len, (int)n, e->d_name);
        len += u16_len(buf + len) + 1;
    }
    closedir(d);
    buf[len] = 0;
    *standards = buf;
    return CW_OK;
}
CW_EXPORT int32_t CwApi_CatalogSetStandard(int32_t catType, const uint16_t *standard)
{
    cw_lock();
    cw.catType = catType;
    int n = u16_len(standard);
    if (n > 255) n = 255;
    if (n) memcpy(cw.catStandard, standard, n * 2);
    cw.catStandard[n] = 0;
    cw.lastSteelValid = 0;
    cw_unlock();
    return CW_OK;
}
static int is_one_of(const char *name, const char *const *set)
{
    for (; *set; set++) if (!strcmp(name, *set)) return 1;
    return 0;
}
CW_EXPORT int32_t CwApi_LastCatalogSpec(double param, uint16_t *item, uint16_t *standard, int32_t maxName)
{
    static const char *const keys[] = { "OD", "Flange Diameter", "bf", "b", "hl", NULL };
    static const char *const heights[] = { "d", "h", "vl", NULL };
    char std[512], file[3000], best[512] = "";
    double bestd = INFINITY, unit = 0.001, height;
    if (item && maxName > 0) item[0] = 0;
    if (standard && maxName > 0) standard[0] = 0;
    cw_lock();
    int steel = cw.lastSteelValid;
    height = cw.lastSteelHeight;
    utf8_from_u16(std, sizeof std, steel ? cw.lastSteelCatalog : cw.catStandard);
    char folder[2200];
    if (steel) steel_folder(cw.lastSteelSecType, folder, sizeof folder);
    else cat_folder(cw.catType, folder, sizeof folder);
    snprintf(file, sizeof file, "%s/%s", folder, std);
    cw_unlock();
    if (!std[0] || !(param > 0)) return CW_FAIL;
    FILE *f = fopen(file, "r");
    if (!f) return CW_FAIL;
    char line[512];
    int keyCol = -1, hCol = -1;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, ";;UNIT=", 7)) {
            const char *u = line + 7;
            unit = !strcmp(u, "in") ? 0.0254 : !strcmp(u, "ft") ? 0.3048 : !strcmp(u, "m") ? 1.0 : 0.001;
            continue;
        }
        if (!strncmp(line, ";;COLUMNS=", 10)) {
            int col = 0;
            for (char *sp, *t = strtok_r(line + 10, ",", &sp); t; t = strtok_r(NULL, ",", &sp), col++) {
                if (keyCol < 0 && is_one_of(t, keys)) keyCol = col;
                if (hCol < 0 && is_one_of(t, heights)) hCol = col;
            }
            continue;
        }
        if (line[0] == ';' || keyCol < 1) continue;
        char name[512];
        double key = 0, h = 0;
        int col = 0;
        for (char *sp, *t = strtok_r(line, ",", &sp); t; t = strtok_r(NULL, ",", &sp), col++) {
            if (col == 0) snprintf(name, sizeof name, "%s", t);
            if (col == keyCol) key = atof(t) * unit * cw_length_scale();
            if (col == hCol) h = atof(t) * unit * cw_length_scale();
        }
        if (!(key > 0)) continue;
        double d = fabs(key - param) + (steel && hCol > 0 && height > 0 ? fabs(h - height) : 0);
        if (d < bestd) { bestd = d; snprintf(best, sizeof best, "%s", name); }
    }
    fclose(f);
    if (!best[0]) return CW_FAIL;
    u16_from_utf8(item, maxName, best);
    u16_from_utf8(standard, maxName, std);
    return CW_OK;
}
