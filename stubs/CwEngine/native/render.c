/*
 * Stand-in for the point-cloud engine CwControls.2022.dll (libCwControls.so): views and cameras
 * (the camera UpdateView gives), the clipping list, the render feed (OnBeginDrawWithClipPlanes /
 * MoveNextBatch), GetVariable, point queries and picking.
 *
 * Camera model (the same as the managed ICwViewCamera of SelviZa.CloudWorx.Interop): frame
 * d = viewDir, r = unit(d x up), u = r x d; pixel (0,0) top-left, y down.
 *   perspective:  f = (height/2)/tan(fieldOfView/2); px = w/2 + f (q.r)/(q.d); py = h/2 - f (q.u)/(q.d)
 *   orthographic: s = height/orthoHeight;            px = w/2 + s (q.r);      py = h/2 - s (q.u)
 * with q = p - eye.
 */
#include "cwinternal.h"
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>

#define BATCH 65536

/* ---- cameras ---- */
static int cam_frame(const CYUPDATEVIEW *c, PNT3D *d, PNT3D *r, PNT3D *u)
{
    *d = vunit(c->viewDir);
    *r = vunit(vcross(*d, c->upDir));
    if (vlen(*d) == 0 || vlen(*r) == 0 || c->width <= 0 || c->height <= 0) return 0;
    *u = vcross(*r, *d);
    return 1;
}

static double cam_focal(const CYUPDATEVIEW *c)
{
    double fov = c->fieldOfView > 1e-6 && c->fieldOfView < 3.1 ? c->fieldOfView : 0.7853981633974483;
    return 0.5 * c->height / tan(0.5 * fov);
}

int cam_project(const CYUPDATEVIEW *c, PNT3D p, double *px, double *py, double *depth)
{
    PNT3D d, r, u;
    if (!cam_frame(c, &d, &r, &u)) return 0;
    PNT3D q = vsub(p, c->eye);
    double z = vdot(q, d), x = vdot(q, r), y = vdot(q, u);
    if (depth) *depth = z;
    if (c->isPerspective) {
        if (z <= 1e-9) return 0;
        double f = cam_focal(c);
        *px = 0.5 * c->width + f * x / z;
        *py = 0.5 * c->height - f * y / z;
    } else {
        if (!(c->orthoHeight > 0)) return 0;
        double s = c->height / c->orthoHeight;
        *px = 0.5 * c->width + s * x;
        *py = 0.5 * c->height - s * y;
    }
    return 1;
}

void cam_ray(const CYUPDATEVIEW *c, double px, double py, PNT3D *org, PNT3D *dir)
{
    PNT3D d, r, u;
    if (!cam_frame(c, &d, &r, &u)) { *org = c->eye; *dir = v3(0, 0, 0); return; }
    double dx = px - 0.5 * c->width, dy = 0.5 * c->height - py;
    if (c->isPerspective) {
        *org = c->eye;
        *dir = vunit(vadd(vmul(d, cam_focal(c)), vadd(vmul(r, dx), vmul(u, dy))));
    } else {
        double s = c->orthoHeight > 0 ? c->height / c->orthoHeight : 1;
        *org = vadd(c->eye, vadd(vmul(r, dx / s), vmul(u, dy / s)));
        *dir = d;
    }
}

CwView *cw_view(int id, int create)
{
    for (int i = 0; i < cw.nview; i++) if (cw.views[i].id == id) return &cw.views[i];
    if (!create) return NULL;
    if (cw.nview == cw.capview) {
        cw.capview = cw.capview ? cw.capview * 2 : 8;
        cw.views = realloc(cw.views, cw.capview * sizeof(CwView));
    }
    CwView *v = &cw.views[cw.nview++];
    memset(v, 0, sizeof *v);
    v->id = id;
    v->density = cw.defaultDensity;
    return v;
}

static const CYUPDATEVIEW *view_cam(int id)
{
    CwView *v = cw_view(id, 0);
    return (v && v->hasCam) ? &v->cam : NULL;
}

int poly_contains(const double *poly, int n, double x, double y)
{
    int in = 0;
    for (int i = 0, j = n - 1; i < n; j = i++) {
        double xi = poly[2 * i], yi = poly[2 * i + 1], xj = poly[2 * j], yj = poly[2 * j + 1];
        if (((yi > y) != (yj > y)) && (x < (xj - xi) * (y - yi) / (yj - yi) + xi)) in = !in;
    }
    return in;
}

/* ---- clipping ---- */
static int clip_keeps(const CwClip *c, PNT3D p)
{
    int keep = 1;
    switch (c->type) {
    case CLIP_SLICE: keep = fabs(vdot(c->n, vsub(p, c->c))) <= 0.5 * c->thickness; break;
    case CLIP_SECTION: keep = vdot(c->n, vsub(p, c->c)) >= 0; break;
    case CLIP_BOX:
        for (int k = 0; k < 3 && keep; k++) {
            double l2 = vdot(c->e[k], c->e[k]);
            double t = l2 > 0 ? vdot(vsub(p, c->p0), c->e[k]) / l2 : -1;
            keep = t >= 0 && t <= 1;
        }
        break;
    case CLIP_FENCE: {
        double x, y;
        int in = cam_project(&c->cam, p, &x, &y, NULL) && poly_contains(c->poly, c->npt, x, y);
        keep = c->op == 0 ? in : !in;
        break;
    }
    }
    return c->inverse ? !keep : keep;
}

int cw_passes(size_t i)
{
    PNT3D p = cw_pt(i);
    /* the quick slice shows only its slab */
    if (cw.qsValid && fabs(vdot(cw.qsZ, vsub(p, cw.qsO))) > 0.5 * cw.qsThick) return 0;
    for (int k = 0; k < cw.nclip; k++)
        if (cw.clips[k].enabled && !clip_keeps(&cw.clips[k], p)) return 0;
    return 1;
}

static CwClip *clip_add(int type)
{
    if (cw.nclip == cw.capclip) {
        cw.capclip = cw.capclip ? cw.capclip * 2 : 8;
        cw.clips = realloc(cw.clips, cw.capclip * sizeof(CwClip));
    }
    CwClip *c = &cw.clips[cw.nclip++];
    memset(c, 0, sizeof *c);
    c->type = type;
    c->enabled = 1;
    return c;
}

static int clip_find(int type) { for (int i = cw.nclip - 1; i >= 0; i--) if (cw.clips[i].type == type) return i; return -1; }

CW_EXPORT int32_t CwApi_ClipSlice(PNT3D *center, PNT3D *normal, double thickness)
{
    PNT3D n = vunit(*normal);
    if (vlen(n) == 0 || !(thickness > 0)) return CW_FAIL;
    cw_lock();
    /* the slice replaces the active one */
    if (cw.activeSlice < 0) { clip_add(CLIP_SLICE); cw.activeSlice = cw.nclip - 1; }
    CwClip *c = &cw.clips[cw.activeSlice];
    c->c = *center; c->n = n; c->thickness = thickness; c->enabled = 1;
    cw.qsLast = 0;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_ClipSection(PNT3D *center, PNT3D *normal)
{
    PNT3D n = vunit(*normal);
    if (vlen(n) == 0) return CW_FAIL;
    cw_lock();
    CwClip *c = clip_add(CLIP_SECTION);
    c->c = *center; c->n = n;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_ClipSliceForward(int32_t forward)
{
    cw_lock();
    int r = CW_FAIL;
    if (cw.activeSlice >= 0) {
        CwClip *c = &cw.clips[cw.activeSlice];
        c->c = vadd(c->c, vmul(c->n, forward ? c->thickness : -c->thickness));
        r = CW_OK;
    }
    cw_unlock();
    return r;
}
/* corners: P0, P0+X, P0+Y, P0+Z; replaces the limit box */
CW_EXPORT int32_t CwApi_ClipLimitBox(const PNT3D *corners)
{
    PNT3D e[3];
    for (int k = 0; k < 3; k++) e[k] = vsub(corners[k + 1], corners[0]);
    if (fabs(vdot(vcross(e[0], e[1]), e[2])) < 1e-12) return CW_FAIL;
    cw_lock();
    int i = clip_find(CLIP_BOX);
    CwClip *c = i >= 0 ? &cw.clips[i] : clip_add(CLIP_BOX);
    c->p0 = corners[0];
    for (int k = 0; k < 3; k++) c->e[k] = e[k];
    c->enabled = 1;
    cw_unlock();
    return CW_OK;
}
/* a pixel polygon from a fence: npoint >= 3 x,y pairs are the polygon itself; with 2 points a
   rectangle (fenceType 0/1: opposite corners) or a circle (fenceType 2: centre, point on it) */
static double *fence_poly(int fenceType, int npoint, const int32_t *ptlist, int *n)
{
    double *poly;
    *n = 0;
    if (!ptlist || npoint < 2) return NULL;
    if (npoint >= 3) {
        poly = malloc(2 * npoint * sizeof(double));
        for (int i = 0; i < 2 * npoint; i++) poly[i] = ptlist[i];
        *n = npoint;
    } else if (fenceType != 2) {
        double x0 = ptlist[0], y0 = ptlist[1], x1 = ptlist[2], y1 = ptlist[3];
        double q[8] = { x0, y0, x1, y0, x1, y1, x0, y1 };
        poly = malloc(sizeof q);
        memcpy(poly, q, sizeof q);
        *n = 4;
    } else {
        double cx = ptlist[0], cy = ptlist[1], rr = hypot(ptlist[2] - cx, ptlist[3] - cy);
        *n = 64;
        poly = malloc(2 * 64 * sizeof(double));
        for (int i = 0; i < 64; i++) { poly[2 * i] = cx + rr * cos(2 * M_PI * i / 64); poly[2 * i + 1] = cy + rr * sin(2 * M_PI * i / 64); }
    }
    return poly;
}

/* operation 0 hides outside, 1 inside; fenceType 0 polygon, 1 rectangle, 2 circle */
CW_EXPORT int32_t CwApi_ClipFence(int32_t view, int32_t operation, int32_t fenceType, int32_t npoint, const int32_t *ptlist)
{
    if (fenceType < 0 || fenceType > 3) return CW_FAIL;
    cw_lock();
    const CYUPDATEVIEW *cam = view_cam(view);
    int n;
    double *poly = cam ? fence_poly(fenceType, npoint, ptlist, &n) : NULL;
    if (!poly) { cw_unlock(); return CW_FAIL; }
    CwClip *c = clip_add(CLIP_FENCE);
    c->cam = *cam; c->op = operation ? 1 : 0; c->npt = n; c->poly = poly;
    cw_unlock();
    return CW_OK;
}
static int clear_all(void)
{
    int n = cw.nclip + cw.qsValid;
    for (int i = 0; i < cw.nclip; i++) free(cw.clips[i].poly);
    cw.nclip = 0; cw.activeSlice = -1; cw.qsValid = 0;
    return n;
}
CW_EXPORT int32_t CwApi_ClearClipping(int32_t flags) { (void)flags; cw_lock(); clear_all(); cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_ClearClippingEx(int32_t flags, int32_t *cvChange)
{ (void)flags; cw_lock(); int n = clear_all(); cw_unlock(); if (cvChange) *cvChange = n; return CW_OK; }

CW_EXPORT int32_t CwClipping_GetCount(void) { cw_lock(); int n = cw.nclip; cw_unlock(); return n; }
CW_EXPORT int32_t CwClipping_GetInfo(int32_t i, int32_t *ctype, uint16_t *name, CWBOOL *enable, CWBOOL *inverse, double *thickness)
{
    static const char *names[] = { "Slice", "Section", "Limit Box", "Fence" };
    cw_lock();
    if (i < 0 || i >= cw.nclip) { cw_unlock(); return CW_FAIL; }
    CwClip *c = &cw.clips[i];
    char buf[64];
    snprintf(buf, sizeof buf, "%s %d", names[c->type], i + 1);
    if (ctype) *ctype = c->type == CLIP_SLICE ? 0 : 1;
    if (name) u16_from_utf8(name, 128, buf);
    if (enable) *enable = c->enabled;
    if (inverse) *inverse = c->inverse;
    if (thickness) *thickness = c->type == CLIP_SLICE ? c->thickness : 0;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwClipping_EnableAt(int32_t i, CWBOOL enable)
{
    cw_lock();
    int r = (i >= 0 && i < cw.nclip) ? (cw.clips[i].enabled = enable != 0, CW_OK) : CW_FAIL;
    cw_unlock();
    return r;
}
/* the active slice: the slice set last, the clipping slice or the quick slice */
CW_EXPORT int32_t CwClipping_GetSlicePlane(const PNT3D *refNormal, PNT3D *origin, PNT3D *normal, double *thick)
{
    cw_lock();
    int qs = cw.qsValid && (cw.qsLast || cw.activeSlice < 0);
    if (!qs && cw.activeSlice < 0) { cw_unlock(); return CW_FAIL; }
    CwClip *c = qs ? NULL : &cw.clips[cw.activeSlice];
    PNT3D n = qs ? cw.qsZ : c->n;
    if (refNormal && vdot(n, *refNormal) < 0) n = vmul(n, -1);
    if (origin) *origin = qs ? cw.qsO : c->c;
    if (normal) *normal = n;
    if (thick) *thick = qs ? cw.qsThick : c->thickness;
    cw_unlock();
    return CW_OK;
}

/* ---- views ---- */
CW_EXPORT int32_t CwApi_UpdateView(int32_t view, CYUPDATEVIEW *pView, void *null0)
{
    (void)null0;
    if (!pView || pView->width <= 0 || pView->height <= 0) return CW_FAIL;
    cw_lock();
    CwView *v = cw_view(view, 1);
    v->cam = *pView;
    v->cam.view = view;
    v->hasCam = 1;
    cw_unlock();
    return CW_OK;
}
/* rendering is synchronous here */
CW_EXPORT int32_t CwApi_RenderToCompletion(int32_t view, int32_t timeout)
{ (void)timeout; cw_lock(); int r = cw_view(view, 0) ? CW_OK : CW_FAIL; cw_unlock(); return r; }
CW_EXPORT int32_t CwApi_SetActiveView(int32_t view) { cw_lock(); cw_view(view, 1); cw.activeView = view; cw_unlock(); return CW_OK; }
CW_EXPORT int32_t CwApi_GetActiveView(void) { cw_lock(); int r = cw.activeView; cw_unlock(); return r; }
CW_EXPORT int32_t CwApi_OnCloseView(int32_t view)
{
    cw_lock();
    int r = CW_FAIL;
    for (int i = 0; i < cw.nview; i++) if (cw.views[i].id == view) {
        free(cw.views[i].bufXYZ); free(cw.views[i].bufRGBA);
        cw.views[i] = cw.views[--cw.nview];
        if (cw.activeView == view) cw.activeView = -1;
        r = CW_OK;
        break;
    }
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_ProjectPoint(int32_t view, PNT3D *p, int32_t *px, int32_t *py, CWBOOL *inView)
{
    cw_lock();
    const CYUPDATEVIEW *c = view_cam(view);
    double x, y;
    int ok = c && cam_project(c, *p, &x, &y, NULL);
    if (ok) {
        *px = (int)floor(x + 0.5); *py = (int)floor(y + 0.5);
        if (inView) *inView = x >= 0 && y >= 0 && x < c->width && y < c->height;
    } else if (inView) *inView = 0;
    cw_unlock();
    return ok ? CW_OK : CW_FAIL;
}
/* the point on the pixel's ray at the depth of the centre of the visible points (or of the eye
   plane / one unit when nothing is loaded) */
CW_EXPORT int32_t CwApi_UnprojectPoint(int32_t view, int32_t px, int32_t py, PNT3D *p)
{
    cw_lock();
    const CYUPDATEVIEW *c = view_cam(view);
    if (!c) { cw_unlock(); return CW_FAIL; }
    PNT3D org, dir, sum = v3(0, 0, 0);
    size_t k = 0;
    cam_ray(c, px, py, &org, &dir);
    for (size_t i = 0; i < cw.n; i++) if (cw_passes(i)) { sum = vadd(sum, cw_pt(i)); k++; }
    PNT3D d = vunit(c->viewDir);
    double depth = k ? vdot(vsub(vmul(sum, 1.0 / k), c->eye), d) : (c->isPerspective ? 1.0 : 0.0);
    double cosang = vdot(dir, d);
    *p = vadd(org, vmul(dir, c->isPerspective ? depth / (cosang > 1e-9 ? cosang : 1) : depth));
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_CreatePickRay(int32_t view, int32_t px, int32_t py, int32_t aperture, PNT3D *org, PNT3D *ray, double *error)
{
    cw_lock();
    const CYUPDATEVIEW *c = view_cam(view);
    if (!c) { cw_unlock(); return CW_FAIL; }
    cam_ray(c, px, py, org, ray);
    if (error) *error = c->isPerspective ? aperture / cam_focal(c) : (c->orthoHeight > 0 ? aperture * c->orthoHeight / c->height : 0);
    cw_unlock();
    return CW_OK;
}

/* ---- render feed ---- */
static double intensity01(size_t i)
{
    double v = cw.inten[i];
    if (cw.intMax > 1) v /= cw.intMax;
    return v < 0 ? 0 : v > 1 ? 1 : v;
}

static void point_rgb(size_t i, uint8_t *r, uint8_t *g, uint8_t *b)
{
    int gray = 128;
    if (cw.hasInt) gray = (int)(255 * intensity01(i) + 0.5);
    else if (cw.hasRgb) gray = (int)(0.299 * cw.rgb[3 * i] + 0.587 * cw.rgb[3 * i + 1] + 0.114 * cw.rgb[3 * i + 2] + 0.5);
    if (!strcmp(cw.colorMode, "rgb") && cw.hasRgb) { *r = cw.rgb[3 * i]; *g = cw.rgb[3 * i + 1]; *b = cw.rgb[3 * i + 2]; return; }
    if (!strcmp(cw.colorMode, "intensity") && cw.hasInt) {
        /* hue ramp blue (low) .. red (high) */
        double h = (1 - intensity01(i)) * 240.0 / 60.0, x = 1 - fabs(fmod(h, 2) - 1);
        double c3[3] = { 0, 0, 0 };
        int s = (int)h;
        if (s == 0) { c3[0] = 1; c3[1] = x; } else if (s == 1) { c3[0] = x; c3[1] = 1; }
        else if (s == 2) { c3[1] = 1; c3[2] = x; } else { c3[1] = x; c3[2] = 1; }
        *r = (uint8_t)(255 * c3[0]); *g = (uint8_t)(255 * c3[1]); *b = (uint8_t)(255 * c3[2]);
        return;
    }
    *r = *g = *b = (uint8_t)gray;
}

static int planes_keep(const CwView *v, PNT3D p)
{
    for (int k = 0; k < v->nPlane; k++) {
        const double *pl = &v->planes[4 * k];
        if (pl[0] * p.x + pl[1] * p.y + pl[2] * p.z < pl[3]) return 0;
    }
    return 1;
}

CW_EXPORT int32_t CwApi_OnBeginDrawWithClipPlanes(int32_t view, int32_t cursorMode, int32_t lod, const double *planes, int32_t nPlane)
{
    (void)cursorMode; (void)lod;
    if (nPlane < 0 || nPlane > 8 || (nPlane > 0 && !planes)) return CW_FAIL;
    cw_lock();
    CwView *v = cw_view(view, 1);
    v->nPlane = nPlane;
    if (nPlane) memcpy(v->planes, planes, 4 * nPlane * sizeof(double));
    /* density level 0..4 takes 1/5..5/5 of the display maximum; thin evenly beyond it */
    size_t pass = 0;
    if (cw.visible) for (size_t i = 0; i < cw.n; i++) if (cw_passes(i) && planes_keep(v, cw_pt(i))) pass++;
    double cap = (double)cw.displayMax * (v->density + 1) / 5.0;
    v->iterStep = (cap >= 1 && pass > cap) ? (size_t)ceil(pass / cap) : 1;
    v->iterPos = 0;
    v->iterActive = 1;
    cw_unlock();
    return CW_OK;
}

/* 0 while more points remain, 1 when the feed is exhausted; buffers stay valid until the next call */
CW_EXPORT int32_t CwApi_MoveNextBatch(int32_t view, int32_t *numPoint, void **points, void **colors)
{
    cw_lock();
    CwView *v = cw_view(view, 0);
    *numPoint = 0; *points = NULL; *colors = NULL;
    if (!v || !v->iterActive) { cw_unlock(); return 1; }
    if (!v->bufXYZ) { v->bufXYZ = malloc(BATCH * 3 * sizeof(double)); v->bufRGBA = malloc(BATCH * 4); v->bufCap = BATCH; }
    int k = 0;
    size_t i = v->iterPos;
    if (cw.visible) {
        for (; i < cw.n && k < v->bufCap; i++) {
            if (i % v->iterStep) continue;
            PNT3D p = cw_pt(i);
            if (!cw_passes(i) || !planes_keep(v, p)) continue;
            v->bufXYZ[3 * k] = p.x; v->bufXYZ[3 * k + 1] = p.y; v->bufXYZ[3 * k + 2] = p.z;
            point_rgb(i, &v->bufRGBA[4 * k], &v->bufRGBA[4 * k + 1], &v->bufRGBA[4 * k + 2]);
            v->bufRGBA[4 * k + 3] = 0;
            k++;
        }
    } else i = cw.n;
    v->iterPos = i;
    *numPoint = k; *points = v->bufXYZ; *colors = v->bufRGBA;
    int more = i < cw.n;
    if (!more) v->iterActive = 0;
    cw_unlock();
    return more ? 0 : 1;
}

static int bbox(int clipped, CYBBOX *b)
{
    size_t k = 0;
    for (size_t i = 0; i < cw.n; i++) {
        if (clipped && !cw_passes(i)) continue;
        PNT3D p = cw_pt(i);
        if (!k) b->minCorner = b->maxCorner = p;
        else {
            if (p.x < b->minCorner.x) b->minCorner.x = p.x;
            if (p.y < b->minCorner.y) b->minCorner.y = p.y;
            if (p.z < b->minCorner.z) b->minCorner.z = p.z;
            if (p.x > b->maxCorner.x) b->maxCorner.x = p.x;
            if (p.y > b->maxCorner.y) b->maxCorner.y = p.y;
            if (p.z > b->maxCorner.z) b->maxCorner.z = p.z;
        }
        k++;
    }
    return k ? CW_OK : CW_FAIL;
}

/* vtype 1: the open project's file (UTF-16 into a buffer of iRef units; fails with no project);
   2: box of all points; 3, 7: box of the points passing the clipping (CYBBOX*);
   8: loaded points, 9: points passing the clipping (int32_t*); 13: render cap = display
   maximum (int64_t*, then int iRef). Unknown ids fail. Not variadic: the callers declare fixed
   arguments, and iRef (absent in the two-argument forms) is read only for id 1. */
CW_EXPORT int32_t CwApi_GetVariable(int32_t vtype, void *out, int32_t iRef)
{
    if (!out) return CW_FAIL;
    cw_lock();
    int r = CW_FAIL;
    switch (vtype) {
    case CWV_CONNECTION:
        if (cw.loaded && iRef > 0) { u16_from_utf8((uint16_t *)out, iRef, cw.path); r = CW_OK; }
        break;
    case CWV_BBOX: r = bbox(0, (CYBBOX *)out); break;
    case CWV_VBOX: case CWV_SBOX: r = bbox(1, (CYBBOX *)out); break;
    case CWV_NPOINT: *(int32_t *)out = (int32_t)cw.n; r = CW_OK; break;
    case CWV_NVPOINT: {
        size_t k = 0;
        for (size_t i = 0; i < cw.n; i++) if (cw_passes(i)) k++;
        *(int32_t *)out = (int32_t)k; r = CW_OK; break;
    }
    case CWV_NPOINTALL: *(int64_t *)out = cw.displayMax; r = CW_OK; break;
    }
    cw_unlock();
    return r;
}

/* ---- point queries ---- */
typedef struct { size_t pos, served; int desired, visibleOnly, cap; unsigned char *keep; } CwQuery;

CW_EXPORT int32_t CwApi_QueryPropertyTypes(void)
{
    cw_lock();
    int r = cw.loaded ? (CWQ_POINTS | (cw.hasInt ? CWQ_INTENSITY : 0) | (cw.hasRgb ? CWQ_RGB : 0)) : 0;
    cw_unlock();
    return r;
}

/* points at least minSpacing apart: the first point of each minSpacing cube is kept */
static unsigned char *thin(double spacing, int visibleOnly)
{
    size_t cap = 16;
    while (cap < 2 * cw.n) cap *= 2;
    uint64_t *table = calloc(cap, sizeof(uint64_t));
    unsigned char *keep = calloc(cw.n ? cw.n : 1, 1);
    for (size_t i = 0; i < cw.n; i++) {
        if (visibleOnly && !cw_passes(i)) continue;
        PNT3D p = cw_pt(i);
        uint64_t kx = (uint64_t)(int64_t)floor(p.x / spacing), ky = (uint64_t)(int64_t)floor(p.y / spacing), kz = (uint64_t)(int64_t)floor(p.z / spacing);
        uint64_t key = (kx * 73856093u) ^ (ky * 19349663u * 1000003u) ^ (kz * 83492791u * 998244353u);
        key = key ? key : 1;
        size_t h = (size_t)(key * 11400714819323198485ull) & (cap - 1);
        while (table[h] && table[h] != key) h = (h + 1) & (cap - 1);
        if (!table[h]) { table[h] = key; keep[i] = 1; }
    }
    free(table);
    return keep;
}

CW_EXPORT void *CwApi_QueryCreate(void *filter, int32_t desiredTypes, CWBOOL visibleOnly, double minSpacing, int32_t cap)
{
    (void)filter;
    cw_lock();
    CwQuery *q = NULL;
    if (cw.loaded) {
        q = calloc(1, sizeof *q);
        q->desired = desiredTypes; q->visibleOnly = visibleOnly; q->cap = cap;
        if (minSpacing > 0) q->keep = thin(minSpacing, visibleOnly);
    }
    cw_unlock();
    return q;
}
CW_EXPORT int32_t CwApi_QueryMoveNext(void *handle, int32_t chunkSize, int32_t bmpFormat, PNT3D *points, float *intens, uint8_t *colors, float *normals)
{
    (void)bmpFormat; (void)normals;
    CwQuery *q = handle;
    if (!q || chunkSize <= 0) return 0;
    cw_lock();
    int k = 0;
    size_t i = q->pos;
    for (; i < cw.n && k < chunkSize; i++) {
        if (q->cap > 0 && q->served >= (size_t)q->cap) { i = cw.n; break; }
        if (q->keep ? !q->keep[i] : (q->visibleOnly && !cw_passes(i))) continue;
        if (points) points[k] = cw_pt(i);
        if (intens) intens[k] = cw.hasInt ? (float)intensity01(i) : 0.0f;
        if (colors) {
            uint8_t r, g, b;
            if (cw.hasRgb) { r = cw.rgb[3 * i]; g = cw.rgb[3 * i + 1]; b = cw.rgb[3 * i + 2]; }
            else point_rgb(i, &r, &g, &b);
            colors[4 * k] = b; colors[4 * k + 1] = g; colors[4 * k + 2] = r; colors[4 * k + 3] = 255;
        }
        k++; q->served++;
    }
    q->pos = i;
    cw_unlock();
    return k;
}
CW_EXPORT void CwApi_FreeHandle(void *handle) { if (handle) free(((CwQuery *)handle)->keep); free(handle); }
/* no clash detection here: nothing is highlighted */
CW_EXPORT int32_t CwApi_GetHilitPoints(int32_t *numPoint, void **vertices) { *numPoint = 0; *vertices = NULL; return CW_OK; }

/* ---- picking ---- */
static void fill_pick(CYPICKPNT *rec, size_t i)
{
    rec->hasPick = 1;
    rec->point = cw_pt(i);
    rec->hasIntensity = cw.hasInt;
    rec->intensity = cw.hasInt ? cw.inten[i] : 0;
    rec->hasColor = cw.hasRgb;
    rec->color = cw.hasRgb ? (cw.rgb[3 * i] | cw.rgb[3 * i + 1] << 8 | cw.rgb[3 * i + 2] << 16) : 0;
}

/* surface: among the points near the front (depth within a few apertures' size of the nearest),
   the one closest to the pixel; otherwise the nearest to the eye */
static int pick(int32_t view, int32_t px, int32_t py, int32_t aperture, CYPICKPNT *rec, int surface)
{
    if (!rec) return CW_FAIL;
    cw_lock();
    const CYUPDATEVIEW *c = view_cam(view);
    if (!c || !cw.loaded || !cw.pickable) { cw_unlock(); return CW_FAIL; }
    double ap = aperture > 0 ? aperture : 1, dmin = INFINITY;
    size_t best = (size_t)-1;
    double *dep = malloc((cw.n ? cw.n : 1) * sizeof(double)), *pix = malloc((cw.n ? cw.n : 1) * sizeof(double));
    /* candidates: the points within the aperture (depths may be negative behind an ortho eye) */
    unsigned char *cand = calloc(cw.n ? cw.n : 1, 1);
    for (size_t i = 0; i < cw.n; i++) {
        double x, y, z;
        if (!cw_passes(i) || !cam_project(c, cw_pt(i), &x, &y, &z)) continue;
        double dd = hypot(x - px, y - py);
        if (dd > ap) continue;
        cand[i] = 1; dep[i] = z; pix[i] = dd;
        if (z < dmin) { dmin = z; best = i; }
    }
    if (surface && best != (size_t)-1) {
        /* model size of one aperture at the nearest depth */
        double unit = c->isPerspective ? dmin * ap / cam_focal(c) : ap * c->orthoHeight / c->height;
        double tol = 2 * unit, bd = INFINITY;
        for (size_t i = 0; i < cw.n; i++)
            if (cand[i] && dep[i] <= dmin + tol && pix[i] < bd) { bd = pix[i]; best = i; }
    }
    free(dep); free(pix); free(cand);
    memset(rec, 0, sizeof *rec);
    if (best != (size_t)-1) fill_pick(rec, best);
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PickPoint(int32_t view, int32_t px, int32_t py, int32_t aperture, CYPICKPNT *rec) { return pick(view, px, py, aperture, rec, 0); }
CW_EXPORT int32_t CwApi_PickOnSurface(int32_t view, int32_t px, int32_t py, int32_t aperture, CYPICKPNT *rec) { return pick(view, px, py, aperture, rec, 1); }
CW_EXPORT int32_t CwApi_PickNearSeed(PNT3D *at, double error, CYPICKPNT *rec)
{
    if (!rec || !at) return CW_FAIL;
    cw_lock();
    if (!cw.loaded) { cw_unlock(); return CW_FAIL; }
    double bd = INFINITY;
    size_t best = (size_t)-1;
    for (size_t i = 0; i < cw.n; i++) {
        if (!cw_passes(i)) continue;
        double d = vlen(vsub(cw_pt(i), *at));
        if (d < bd) { bd = d; best = i; }
    }
    memset(rec, 0, sizeof *rec);
    if (best != (size_t)-1 && (error <= 0 || bd <= error)) fill_pick(rec, best);
    cw_unlock();
    return CW_OK;
}

typedef struct { double t, err; PNT3D p; } TPick;
static int cmp_tpick(const void *a, const void *b)
{ double x = fabs(((const TPick *)a)->t), y = fabs(((const TPick *)b)->t); return x < y ? -1 : x > y; }
/* points within radius of the line seed + t dir, ordered by |t| ("Closest"); errors = distance
   to the line; returns the count */
CW_EXPORT int32_t CwApi_SmartPickPoints(PNT3D *seed, PNT3D *dir, const char *mode, double radius, int32_t maxPoint, PNT3D *oPoints, double *oErrors)
{
    (void)mode;
    PNT3D d = vunit(*dir);
    if (vlen(d) == 0 || maxPoint <= 0 || !(radius > 0)) return 0;
    cw_lock();
    TPick *t = malloc((cw.n ? cw.n : 1) * sizeof(TPick));
    size_t k = 0;
    for (size_t i = 0; i < cw.n; i++) {
        if (!cw_passes(i)) continue;
        PNT3D q = vsub(cw_pt(i), *seed);
        double s = vdot(q, d), e = vlen(vsub(q, vmul(d, s)));
        if (e <= radius) { t[k].t = s; t[k].err = e; t[k].p = cw_pt(i); k++; }
    }
    cw_unlock();
    qsort(t, k, sizeof(TPick), cmp_tpick);
    int n = (int)(k < (size_t)maxPoint ? k : (size_t)maxPoint);
    for (int i = 0; i < n; i++) { if (oPoints) oPoints[i] = t[i].p; if (oErrors) oErrors[i] = t[i].err; }
    free(t);
    return n;
}

size_t *cw_fence_points(int view, int npoint, const int *ptlist, size_t *count)
{
    int n;
    *count = 0;
    const CYUPDATEVIEW *c = view_cam(view);
    double *poly = c ? fence_poly(0, npoint, ptlist, &n) : NULL;
    if (!poly) return NULL;
    size_t *idx = malloc((cw.n ? cw.n : 1) * sizeof(size_t)), k = 0;
    for (size_t i = 0; i < cw.n; i++) {
        double x, y;
        if (cw_passes(i) && cam_project(c, cw_pt(i), &x, &y, NULL) && poly_contains(poly, n, x, y)) idx[k++] = i;
    }
    free(poly);
    *count = k;
    return idx;
}
