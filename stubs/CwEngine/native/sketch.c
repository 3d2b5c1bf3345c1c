/*
 * Stand-in for the point-cloud engine CwControls.2022.dll (libCwControls.so): the quick slice
 * (the sketching plane), line/arc fitting in it, section fitting, the polyline tool and the
 * multi-line tool. "Slice points" are the visible points within half the slice thickness of the
 * plane, in the slice's 2D frame.
 */
#include "cwinternal.h"
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>

/* ---- quick slice ---- */
static void qs_set(PNT3D o, PNT3D z, PNT3D xref)
{
    z = vunit(z);
    PNT3D x = vunit(vsub(xref, vmul(z, vdot(z, xref))));
    if (vlen(x) == 0) x = vperp(z);
    cw.qsO = o; cw.qsZ = z; cw.qsX = x; cw.qsY = vcross(z, x);
    cw.qsValid = 1;
    cw.qsLast = 1;
}

CW_EXPORT int32_t CwApi_GetSlicePlaneCs(PNT3D *o, PNT3D *vx, PNT3D *vy, PNT3D *vz, double *thick)
{
    cw_lock();
    int r = cw.qsValid ? CW_OK : CW_FAIL;
    if (cw.qsValid) { *o = cw.qsO; *vx = cw.qsX; *vy = cw.qsY; *vz = cw.qsZ; *thick = cw.qsThick; }
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_QuickSliceFromPlane(PNT3D *origin, PNT3D *normal, PNT3D *refX)
{
    if (vlen(*normal) == 0) return CW_FAIL;
    cw_lock(); qs_set(*origin, *normal, refX ? *refX : v3(0, 0, 0)); cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_QuickSliceChangeThickness(double thickness)
{
    if (!(thickness > 0)) return CW_FAIL;
    cw_lock();
    int r = cw.qsValid ? (cw.qsThick = thickness, CW_OK) : CW_FAIL;
    cw_unlock();
    return r;
}
/* from the active clipping slice; z faces along refViewDir, x follows refX */
CW_EXPORT int32_t CwApi_QuickSliceFromSlice(const PNT3D *refViewDir, const PNT3D *refX)
{
    cw_lock();
    if (cw.activeSlice < 0) { cw_unlock(); return CW_FAIL; }
    CwClip *c = &cw.clips[cw.activeSlice];
    PNT3D z = c->n;
    if (refViewDir && vdot(z, *refViewDir) < 0) z = vmul(z, -1);
    qs_set(c->c, z, refX ? *refX : v3(0, 0, 0));
    cw.qsThick = c->thickness;
    cw_unlock();
    return CW_OK;
}
/* point on the intersection line of two planes nearest to p */
static PNT3D hinge_point(PNT3D o0, PNT3D n0, PNT3D o1, PNT3D n1, PNT3D p)
{
    PNT3D d = vcross(n0, n1);
    double d0 = vdot(n0, o0), d1 = vdot(n1, o1), dd = vdot(d, d);
    PNT3D q = vmul(vadd(vmul(vcross(n1, d), d0), vmul(vcross(d, n0), d1)), 1.0 / dd);
    PNT3D u = vunit(d);
    return vadd(q, vmul(u, vdot(vsub(p, q), u)));
}
CW_EXPORT int32_t CwApi_QuickSliceWall(const PNT3D *origins, const PNT3D *normals)
{
    PNT3D n = vunit(normals[0]), z = v3(0, 0, 1);
    if (vlen(n) == 0) return CW_FAIL;
    cw_lock();
    if (fabs(n.z) > 0.866) qs_set(origins[0], n, vcross(vcross(n, v3(1, 0, 0)), n));
    else qs_set(origins[0], n, vcross(z, n));
    cw_unlock();
    return CW_OK;
}
/* horizontal slice through the hinge of the two walls, x along the first wall */
CW_EXPORT int32_t CwApi_QuickSliceWallWall(const PNT3D *origins, const PNT3D *normals)
{
    PNT3D n0 = vunit(normals[0]), n1 = vunit(normals[1]), z = v3(0, 0, 1);
    if (vlen(n0) == 0 || vlen(n1) == 0 || fabs(vdot(n0, n1)) > 0.866) return CW_FAIL;
    cw_lock();
    qs_set(hinge_point(origins[0], n0, origins[1], n1, origins[0]), z, vcross(n0, z));
    cw_unlock();
    return CW_OK;
}
/* horizontal slice through the floor/wall hinge, x along the hinge */
CW_EXPORT int32_t CwApi_QuickSliceFloorWall(const PNT3D *origins, const PNT3D *normals)
{
    PNT3D n0 = vunit(normals[0]), n1 = vunit(normals[1]), z = v3(0, 0, 1);
    if (vlen(n0) == 0 || vlen(n1) == 0 || fabs(vdot(n0, n1)) > 0.866) return CW_FAIL;
    cw_lock();
    qs_set(hinge_point(origins[0], n0, origins[1], n1, origins[0]), z, vcross(n0, n1));
    cw_unlock();
    return CW_OK;
}

/* ---- slice points ---- */
typedef struct { double *xy; size_t n; PNT3D o, x, y, z; } Slice;

static Slice slice_points(PNT3D o, PNT3D x, PNT3D y, PNT3D z, double thick)
{
    Slice s = { malloc((cw.n ? cw.n : 1) * 2 * sizeof(double)), 0, o, x, y, z };
    for (size_t i = 0; i < cw.n; i++) {
        PNT3D q = vsub(cw_pt(i), o);
        if (fabs(vdot(q, z)) > 0.5 * thick || !cw_passes(i)) continue;
        s.xy[2 * s.n] = vdot(q, x); s.xy[2 * s.n + 1] = vdot(q, y); s.n++;
    }
    return s;
}
static Slice qs_points(void) { return slice_points(cw.qsO, cw.qsX, cw.qsY, cw.qsZ, cw.qsThick); }
static void to2(const Slice *s, PNT3D p, double *u, double *v) { PNT3D q = vsub(p, s->o); *u = vdot(q, s->x); *v = vdot(q, s->y); }
static PNT3D to3(const Slice *s, double u, double v) { return vadd(s->o, vadd(vmul(s->x, u), vmul(s->y, v))); }

/* tolerance: three scanner errors (preference, metres), at least 1 cm */
static double sketch_tol(void)
{
    extern double CwPrefs_GetValueAsDouble(const char *, CWBOOL);
    return fmax(3 * CwPrefs_GetValueAsDouble("scannerError", 0), 0.01 * cw_length_scale());
}

/* total least-squares 2D line: centroid and unit direction */
static int line2d(const double *xy, size_t n, double *cx, double *cy, double *dx, double *dy)
{
    if (n < 2) return CW_FAIL;
    double mx = 0, my = 0, sxx = 0, sxy = 0, syy = 0;
    for (size_t i = 0; i < n; i++) { mx += xy[2 * i]; my += xy[2 * i + 1]; }
    mx /= n; my /= n;
    for (size_t i = 0; i < n; i++) { double u = xy[2 * i] - mx, v = xy[2 * i + 1] - my; sxx += u * u; sxy += u * v; syy += v * v; }
    if (sxx + syy <= 0) return CW_FAIL;
    double a = 0.5 * atan2(2 * sxy, sxx - syy);
    *cx = mx; *cy = my; *dx = cos(a); *dy = sin(a);
    return CW_OK;
}

static double seg_dist(double px, double py, double ax, double ay, double bx, double by)
{
    double vx = bx - ax, vy = by - ay, l2 = vx * vx + vy * vy, t = l2 > 0 ? ((px - ax) * vx + (py - ay) * vy) / l2 : 0;
    t = t < 0 ? 0 : t > 1 ? 1 : t;
    return hypot(px - ax - t * vx, py - ay - t * vy);
}

static double wrap2pi(double a) { a = fmod(a, 2 * M_PI); return a < 0 ? a + 2 * M_PI : a; }
/* is angle t on the arc from a0 through a1 to a2 */
static int in_arc(double t, double a0, double a1, double a2)
{
    double s02 = wrap2pi(a2 - a0), s01 = wrap2pi(a1 - a0);
    if (s01 <= s02) return wrap2pi(t - a0) <= s02;
    return wrap2pi(a0 - t) <= wrap2pi(a0 - a2);
}

/* refit the line through a-b to the slice points within tol of the segment; 1 when refit */
static int refit_line(const Slice *s, double tol, int fixedShape, double *a, double *b)
{
    double *sel = malloc((s->n ? s->n : 1) * 2 * sizeof(double)), cx, cy, dx, dy;
    size_t k = 0;
    for (size_t i = 0; i < s->n; i++)
        if (seg_dist(s->xy[2 * i], s->xy[2 * i + 1], a[0], a[1], b[0], b[1]) <= tol) { sel[2 * k] = s->xy[2 * i]; sel[2 * k + 1] = s->xy[2 * i + 1]; k++; }
    int ok = k >= 2 && line2d(sel, k, &cx, &cy, &dx, &dy) == CW_OK;
    if (ok && fixedShape) {
        double l = hypot(b[0] - a[0], b[1] - a[1]);
        if (l > 0) { dx = (b[0] - a[0]) / l; dy = (b[1] - a[1]) / l; }
    }
    if (ok) {
        double *p[2] = { a, b };
        for (int j = 0; j < 2; j++) {
            double t = (p[j][0] - cx) * dx + (p[j][1] - cy) * dy;
            p[j][0] = cx + t * dx; p[j][1] = cy + t * dy;
        }
    }
    free(sel);
    return ok;
}

/* refit the circle through three points (arc a0-a1-a2, or full circle) to the nearby slice points */
static int refit_circle(const Slice *s, double tol, int full, double p[3][2], double *ox, double *oy, double *r)
{
    if (circum2d(p[0][0], p[0][1], p[1][0], p[1][1], p[2][0], p[2][1], ox, oy, r) != CW_OK) return -1;
    double a0 = atan2(p[0][1] - *oy, p[0][0] - *ox), a1 = atan2(p[1][1] - *oy, p[1][0] - *ox), a2 = atan2(p[2][1] - *oy, p[2][0] - *ox);
    double *sel = malloc((s->n ? s->n : 1) * 2 * sizeof(double)), cx, cy, rr, e;
    size_t k = 0;
    for (size_t i = 0; i < s->n; i++) {
        double u = s->xy[2 * i] - *ox, v = s->xy[2 * i + 1] - *oy;
        if (fabs(hypot(u, v) - *r) <= tol && (full || in_arc(atan2(v, u), a0, a1, a2))) { sel[2 * k] = s->xy[2 * i]; sel[2 * k + 1] = s->xy[2 * i + 1]; k++; }
    }
    int ok = k >= 5 && fit_circle2d(sel, k, &cx, &cy, &rr, &e) == CW_OK;
    free(sel);
    if (ok) { *ox = cx; *oy = cy; *r = rr; }
    for (int j = 0; j < 3; j++) {
        double u = p[j][0] - *ox, v = p[j][1] - *oy, l = hypot(u, v);
        if (l > 0) { p[j][0] = *ox + *r * u / l; p[j][1] = *oy + *r * v / l; }
    }
    return ok;
}

CW_EXPORT int32_t CwApi_SketchFitLine(PNT3D *pStart, PNT3D *pEnd)
{
    cw_lock();
    if (!cw.qsValid) { cw_unlock(); return CW_FAIL; }
    Slice s = qs_points();
    double a[2], b[2];
    to2(&s, *pStart, &a[0], &a[1]); to2(&s, *pEnd, &b[0], &b[1]);
    refit_line(&s, sketch_tol(), 0, a, b);
    *pStart = to3(&s, a[0], a[1]); *pEnd = to3(&s, b[0], b[1]);
    free(s.xy);
    cw_unlock();
    return CW_OK;
}

CW_EXPORT int32_t CwApi_SketchFitArc(PNT3D *p3s, PNT3D *pCenter)
{
    cw_lock();
    if (!cw.qsValid) { cw_unlock(); return CW_FAIL; }
    Slice s = qs_points();
    double p[3][2], ox, oy, r;
    for (int j = 0; j < 3; j++) to2(&s, p3s[j], &p[j][0], &p[j][1]);
    int ok = refit_circle(&s, sketch_tol(), 0, p, &ox, &oy, &r);
    if (ok >= 0) {
        for (int j = 0; j < 3; j++) p3s[j] = to3(&s, p[j][0], p[j][1]);
        *pCenter = to3(&s, ox, oy);
    }
    free(s.xy);
    cw_unlock();
    return ok >= 0 ? CW_OK : CW_FAIL;
}

static int cmp_dd(const void *a, const void *b) { double x = *(const double *)a, y = *(const double *)b; return x < y ? -1 : x > y; }

/* grown line in slice coordinates: ends a, b */
static int grow_line2d(const Slice *s, double su, double sv, double *a, double *b)
{
    double R0 = 0.25 * cw_length_scale(), tol = sketch_tol(), gap = fmax(4 * tol, 0.05 * cw_length_scale());
    double *sel = malloc((s->n ? s->n : 1) * 2 * sizeof(double)), *t = malloc((s->n ? s->n : 1) * sizeof(double));
    double cx, cy, dx, dy;
    size_t k = 0;
    for (size_t i = 0; i < s->n; i++)
        if (hypot(s->xy[2 * i] - su, s->xy[2 * i + 1] - sv) <= R0) { sel[2 * k] = s->xy[2 * i]; sel[2 * k + 1] = s->xy[2 * i + 1]; k++; }
    int res = CW_FAIL;
    for (int round = 0; round < 2 && k >= 5; round++) {
        if (line2d(sel, k, &cx, &cy, &dx, &dy) != CW_OK) { k = 0; break; }
        size_t m = 0;
        for (size_t i = 0; i < s->n; i++) {
            double u = s->xy[2 * i] - cx, v = s->xy[2 * i + 1] - cy;
            if (fabs(-dy * u + dx * v) <= tol) t[m++] = dx * u + dy * v;
        }
        if (m < 5) { k = 0; break; }
        qsort(t, m, sizeof(double), cmp_dd);
        /* gaps up to five mean spacings of the line's points are bridged */
        gap = fmax(gap, 5 * (t[m - 1] - t[0]) / m);
        double t0 = dx * (su - cx) + dy * (sv - cy);
        size_t j = 0;
        while (j + 1 < m && t[j] < t0) j++;
        size_t lo = j, hi = j;
        while (lo > 0 && t[lo] - t[lo - 1] <= gap) lo--;
        while (hi + 1 < m && t[hi + 1] - t[hi] <= gap) hi++;
        double tmin = t[lo], tmax = t[hi];
        k = 0;
        for (size_t i = 0; i < s->n; i++) {
            double u = s->xy[2 * i] - cx, v = s->xy[2 * i + 1] - cy, tt = dx * u + dy * v;
            if (fabs(-dy * u + dx * v) <= tol && tt >= tmin && tt <= tmax) { sel[2 * k] = s->xy[2 * i]; sel[2 * k + 1] = s->xy[2 * i + 1]; k++; }
        }
        a[0] = cx + tmin * dx; a[1] = cy + tmin * dy; b[0] = cx + tmax * dx; b[1] = cy + tmax * dy;
        res = (k >= 5 && tmax > tmin) ? CW_OK : CW_FAIL;
    }
    free(sel); free(t);
    return res;
}

CW_EXPORT int32_t CwApi_SketchGrowLine(const PNT3D *seeds, int32_t nseed, PNT3D *pStart, PNT3D *pEnd)
{
    if (!seeds || nseed < 1) return CW_FAIL;
    cw_lock();
    if (!cw.qsValid) { cw_unlock(); return CW_FAIL; }
    Slice s = qs_points();
    double su, sv, a[2], b[2];
    to2(&s, seeds[0], &su, &sv);
    int r = grow_line2d(&s, su, sv, a, b);
    if (r == CW_OK) { *pStart = to3(&s, a[0], a[1]); *pEnd = to3(&s, b[0], b[1]); }
    free(s.xy);
    cw_unlock();
    return r;
}

CW_EXPORT int32_t CwApi_SketchGrowArc(const PNT3D *seeds, int32_t nseed, PNT3D *p3s, PNT3D *pCenter)
{
    if (!seeds || nseed < 1) return CW_FAIL;
    cw_lock();
    if (!cw.qsValid) { cw_unlock(); return CW_FAIL; }
    Slice s = qs_points();
    double su, sv, R0 = 0.25 * cw_length_scale(), tol = sketch_tol();
    to2(&s, seeds[0], &su, &sv);
    double *sel = malloc((s.n ? s.n : 1) * 2 * sizeof(double)), *ang = malloc((s.n ? s.n : 1) * sizeof(double));
    size_t k = 0;
    for (size_t i = 0; i < s.n; i++)
        if (hypot(s.xy[2 * i] - su, s.xy[2 * i + 1] - sv) <= R0) { sel[2 * k] = s.xy[2 * i]; sel[2 * k + 1] = s.xy[2 * i + 1]; k++; }
    double cx, cy, r, e;
    int res = CW_FAIL;
    if (k >= 8 && fit_circle2d(sel, k, &cx, &cy, &r, &e) == CW_OK && r < 40 * R0) {
        for (int round = 0; round < 2; round++) {
            double s0 = atan2(sv - cy, su - cx), gap = fmax(4 * tol, 0.05 * cw_length_scale()) / r;
            size_t m = 0;
            for (size_t i = 0; i < s.n; i++) {
                double u = s.xy[2 * i] - cx, v = s.xy[2 * i + 1] - cy;
                if (fabs(hypot(u, v) - r) <= tol) ang[m++] = wrap2pi(atan2(v, u) - s0 + M_PI) - M_PI;
            }
            if (m < 8) { res = CW_FAIL; break; }
            qsort(ang, m, sizeof(double), cmp_dd);
            gap = fmax(gap, 5 * (ang[m - 1] - ang[0]) / m);
            size_t j = 0;
            while (j + 1 < m && ang[j] < 0) j++;
            size_t lo = j, hi = j;
            while (lo > 0 && ang[lo] - ang[lo - 1] <= gap) lo--;
            while (hi + 1 < m && ang[hi + 1] - ang[hi] <= gap) hi++;
            double amin = ang[lo] + s0, amax = ang[hi] + s0, amid = ang[(lo + hi) / 2] + s0;
            k = 0;
            for (size_t i = 0; i < s.n; i++) {
                double u = s.xy[2 * i] - cx, v = s.xy[2 * i + 1] - cy, a = wrap2pi(atan2(v, u) - s0 + M_PI) - M_PI;
                if (fabs(hypot(u, v) - r) <= tol && a >= ang[lo] && a <= ang[hi]) { sel[2 * k] = s.xy[2 * i]; sel[2 * k + 1] = s.xy[2 * i + 1]; k++; }
            }
            if (round == 0) { if (k < 8 || fit_circle2d(sel, k, &cx, &cy, &r, &e) != CW_OK) { res = CW_FAIL; break; } continue; }
            if (hi == lo || amax - amin <= 0) { res = CW_FAIL; break; }
            double as[3] = { amin, amid, amax };
            for (int t = 0; t < 3; t++) p3s[t] = to3(&s, cx + r * cos(as[t]), cy + r * sin(as[t]));
            *pCenter = to3(&s, cx, cy);
            res = CW_OK;
        }
    }
    free(sel); free(ang); free(s.xy);
    cw_unlock();
    return res;
}

/* ---- section fitting ----
   Point types: 1 start of line, 2 start of arc, 4 point on arc, 5 end of curve, 6 circle centre,
   7 point on circle. Lines and arcs are refit to the slice points within curveAccuracy (a fixed
   shape is only moved), line directions snap to angularGrid (radians) and vertices to spatialGrid,
   and consecutive lines meet at their intersection. */
CW_EXPORT int32_t CwApi_FitSection(PNT3D *sliceOrg, PNT3D *sliceNrm, PNT3D *sliceRefX, PNT3D *pts, int32_t *types, int32_t numPoint,
                                   CWBOOL fixedShape, double rmsError, double curveAccuracy, double intersectTol, double perpendTol,
                                   double angularGrid, double spatialGrid)
{
    (void)rmsError; (void)perpendTol;
    PNT3D z = vunit(*sliceNrm);
    if (!pts || !types || numPoint < 2 || vlen(z) == 0) return CW_FAIL;
    cw_lock();
    PNT3D x = vunit(vsub(*sliceRefX, vmul(z, vdot(z, *sliceRefX))));
    if (vlen(x) == 0) x = vperp(z);
    Slice s = slice_points(*sliceOrg, x, vcross(z, x), z, cw.qsValid ? cw.qsThick : 0.1 * cw_length_scale());
    double tol = curveAccuracy > 0 ? curveAccuracy : sketch_tol();
    double (*p)[2] = malloc(numPoint * sizeof *p);
    int *isLineStart = calloc(numPoint, sizeof(int));
    for (int i = 0; i < numPoint; i++) to2(&s, pts[i], &p[i][0], &p[i][1]);
    for (int i = 0; i < numPoint; i++) {
        if (types[i] == 1 && i + 1 < numPoint) {
            isLineStart[i] = 1;
            refit_line(&s, tol, fixedShape, p[i], p[i + 1]);
            if (angularGrid > 0) {
                double mx = 0.5 * (p[i][0] + p[i + 1][0]), my = 0.5 * (p[i][1] + p[i + 1][1]);
                double l = 0.5 * hypot(p[i + 1][0] - p[i][0], p[i + 1][1] - p[i][1]);
                double a = round(atan2(p[i + 1][1] - p[i][1], p[i + 1][0] - p[i][0]) / angularGrid) * angularGrid;
                p[i][0] = mx - l * cos(a); p[i][1] = my - l * sin(a); p[i + 1][0] = mx + l * cos(a); p[i + 1][1] = my + l * sin(a);
            }
        } else if (types[i] == 2 && i + 2 < numPoint) {
            double q[3][2] = { { p[i][0], p[i][1] }, { p[i + 1][0], p[i + 1][1] }, { p[i + 2][0], p[i + 2][1] } }, ox, oy, r;
            if (refit_circle(&s, tol, 0, q, &ox, &oy, &r) >= 0 && !fixedShape)
                for (int j = 0; j < 3; j++) { p[i + j][0] = q[j][0]; p[i + j][1] = q[j][1]; }
        } else if (types[i] == 6 && i + 1 < numPoint) {
            /* circle from centre and a point: refit with three points on it */
            double r0 = hypot(p[i + 1][0] - p[i][0], p[i + 1][1] - p[i][1]);
            double b = atan2(p[i + 1][1] - p[i][1], p[i + 1][0] - p[i][0]);
            double q[3][2], ox, oy, r;
            for (int j = 0; j < 3; j++) { q[j][0] = p[i][0] + r0 * cos(b + j * 2 * M_PI / 3); q[j][1] = p[i][1] + r0 * sin(b + j * 2 * M_PI / 3); }
            if (r0 > 0 && refit_circle(&s, tol, 1, q, &ox, &oy, &r) > 0 && !fixedShape) {
                p[i][0] = ox; p[i][1] = oy; p[i + 1][0] = ox + r * cos(b); p[i + 1][1] = oy + r * sin(b);
            }
        }
    }
    /* consecutive lines share their vertex at the intersection */
    for (int i = 0; i + 2 < numPoint; i++) {
        if (!isLineStart[i] || !isLineStart[i + 1]) continue;
        double d1x = p[i + 1][0] - p[i][0], d1y = p[i + 1][1] - p[i][1], d2x = p[i + 2][0] - p[i + 1][0], d2y = p[i + 2][1] - p[i + 1][1];
        double den = d1x * d2y - d1y * d2x;
        if (fabs(den) < 1e-12 * (hypot(d1x, d1y) * hypot(d2x, d2y))) continue;
        double t = ((p[i + 1][0] - p[i][0]) * d2y - (p[i + 1][1] - p[i][1]) * d2x) / den;
        double ix = p[i][0] + t * d1x, iy = p[i][1] + t * d1y;
        if (intersectTol <= 0 || hypot(ix - p[i + 1][0], iy - p[i + 1][1]) <= fmax(intersectTol, 10 * tol)) { p[i + 1][0] = ix; p[i + 1][1] = iy; }
    }
    for (int i = 0; i < numPoint; i++) {
        if (spatialGrid > 0) { p[i][0] = round(p[i][0] / spatialGrid) * spatialGrid; p[i][1] = round(p[i][1] / spatialGrid) * spatialGrid; }
        pts[i] = to3(&s, p[i][0], p[i][1]);
    }
    free(p); free(isLineStart); free(s.xy);
    cw_unlock();
    return CW_OK;
}

/* ---- polyline tool ---- */
static void pl_push(PNT3D p, int type)
{
    if (cw.plN == cw.plCap) {
        cw.plCap = cw.plCap ? 2 * cw.plCap : 16;
        cw.plPts = realloc(cw.plPts, cw.plCap * sizeof(PNT3D));
        cw.plTypes = realloc(cw.plTypes, cw.plCap * sizeof(int));
    }
    cw.plPts[cw.plN] = p; cw.plTypes[cw.plN] = type; cw.plN++;
}
/* the next vertex is the middle of an arc */
static int pl_next_is_mid(void) { return cw.plSegType == 2 && cw.plN > 0 && cw.plTypes[cw.plN - 1] != 2; }

CW_EXPORT int32_t CwApi_PlineBegin(CWBOOL grow)
{
    cw_lock();
    if (!cw.qsValid) { cw_unlock(); return CW_FAIL; }
    cw.plActive = 1; cw.plGrow = grow != 0; cw.plSegType = 1; cw.plClosed = 0; cw.plN = 0;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PlineSetSegmentType(int32_t t)
{
    if (t != 1 && t != 2) return CW_FAIL;
    cw_lock();
    int r = cw.plActive && !(cw.plN && cw.plTypes[cw.plN - 1] == 2) ? (cw.plSegType = t, CW_OK) : CW_FAIL;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_PlineGetPrompt(uint16_t *prompt, int32_t maxlen)
{
    cw_lock();
    const char *s = !cw.plActive ? "" : cw.plN == 0 ? "Pick first point" : pl_next_is_mid() ? "Pick point on arc" : "Pick next point";
    u16_from_utf8(prompt, maxlen, s);
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PlineGetStates(int32_t *segType, CWBOOL *isClosed, CWBOOL *canSketch, CWBOOL *canUndo, CWBOOL *canClose)
{
    cw_lock();
    *segType = cw.plSegType; *isClosed = cw.plClosed;
    *canSketch = cw.plActive && cw.loaded && cw.plN > 0 && !cw.plClosed;
    *canUndo = cw.plN > 0;
    *canClose = cw.plN >= 3 && !cw.plClosed && !(cw.plTypes[cw.plN - 1] == 2);
    int r = cw.plActive ? CW_OK : CW_FAIL;
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_PlineAppendVertex(PNT3D *point)
{
    cw_lock();
    if (!cw.plActive || cw.plClosed) { cw_unlock(); return CW_FAIL; }
    PNT3D p = vsub(*point, vmul(cw.qsZ, vdot(vsub(*point, cw.qsO), cw.qsZ)));
    if (cw.plGrow) {
        /* snap to the nearest slice point within the sketch tolerance */
        double bd = sketch_tol();
        for (size_t i = 0; i < cw.n; i++) {
            PNT3D q = cw_pt(i);
            if (fabs(vdot(vsub(q, cw.qsO), cw.qsZ)) > 0.5 * cw.qsThick || !cw_passes(i)) continue;
            double d = vlen(vsub(q, p));
            if (d < bd) { bd = d; p = vsub(q, vmul(cw.qsZ, vdot(vsub(q, cw.qsO), cw.qsZ))); }
        }
    }
    pl_push(p, pl_next_is_mid() ? 2 : 1);
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PlineUndoSegment(void)
{
    cw_lock();
    if (!cw.plN) { cw_unlock(); return CW_FAIL; }
    cw.plN--;
    cw.plClosed = 0;
    if (cw.plN && cw.plTypes[cw.plN - 1] == 2) cw.plN--;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PlineClose(void)
{
    cw_lock();
    int r = CW_FAIL;
    if (cw.plActive && cw.plN >= 3 && !cw.plClosed && cw.plTypes[cw.plN - 1] != 2) { pl_push(cw.plPts[0], 1); cw.plClosed = 1; r = CW_OK; }
    cw_unlock();
    return r;
}
/* extends the polyline by the line grown along the slice points from the last vertex */
CW_EXPORT int32_t CwApi_PlineSketchOnce(void)
{
    cw_lock();
    if (!cw.plActive || !cw.plN || cw.plClosed) { cw_unlock(); return CW_FAIL; }
    if (!cw.loaded) { cw_unlock(); return CW_OK; }
    Slice s = qs_points();
    PNT3D last = cw.plPts[cw.plN - 1];
    double su, sv, a[2], b[2];
    to2(&s, last, &su, &sv);
    int r = grow_line2d(&s, su, sv, a, b);
    if (r == CW_OK) {
        double da = hypot(a[0] - su, a[1] - sv), db = hypot(b[0] - su, b[1] - sv);
        double *far = da > db ? a : b;
        if (fmax(da, db) > sketch_tol()) pl_push(to3(&s, far[0], far[1]), 1);
        else r = CW_FAIL;
    }
    free(s.xy);
    cw_unlock();
    return r;
}
CW_EXPORT int32_t CwApi_PlineGetVertices(int32_t *nVtx, void **vTypes, void **vertices)
{
    cw_lock();
    int n = cw.plN;
    int *t = malloc((n ? n : 1) * sizeof(int));
    PNT3D *p = malloc((n ? n : 1) * sizeof(PNT3D));
    if (n) { memcpy(t, cw.plTypes, n * sizeof(int)); memcpy(p, cw.plPts, n * sizeof(PNT3D)); }
    *nVtx = n; *vTypes = t; *vertices = p;
    cw_unlock();
    return CW_OK;
}
CW_EXPORT int32_t CwApi_PlineEnd(void) { cw_lock(); cw.plActive = 0; cw.plN = 0; cw.plClosed = 0; cw_unlock(); return CW_OK; }

/* ---- multi-line tool: the outline is the input polyline itself ---- */
CW_EXPORT int32_t CwApi_ToolGetLineDraw(int32_t view, int32_t nInput, const PNT3D *in, PNT3D *lines, int32_t *nPoint, int32_t *nStride)
{
    (void)view;
    int n = nInput < 0 ? 0 : nInput > 1000 ? 1000 : nInput;
    if (n && (!in || !lines)) return CW_FAIL;
    if (n) memcpy(lines, in, n * sizeof(PNT3D));
    *nPoint = n; *nStride = 1;
    return CW_OK;
}
CW_EXPORT int32_t CwApi_ToolApply(int32_t view) { (void)view; return CW_OK; }
CW_EXPORT int32_t CwApi_ToolCancel(int32_t view) { (void)view; return CW_OK; }
