/*
 * Stand-in for the point-cloud engine CwControls.2022.dll (libCwControls.so): the fitting entry
 * points. Each answer is computed from the visible (clipped, transformed) points with plain
 * geometry: covariance eigen-decomposition for planes and axes, algebraic + Gauss-Newton
 * least-squares circles, region growing by distance and gaps, bounding extents.
 * Grow functions answer CW_SILENT_FAIL (100) when the points do not support the shape.
 */
#include "cwinternal.h"
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <stdint.h>

/* ---- linear algebra ---- */
void eig_sym3(const double a_in[3][3], double val[3], PNT3D vec[3])
{
    double a[3][3], v[3][3] = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
    memcpy(a, a_in, sizeof a);
    for (int sweep = 0; sweep < 50; sweep++) {
        double off = fabs(a[0][1]) + fabs(a[0][2]) + fabs(a[1][2]);
        if (off < 1e-300) break;
        for (int p = 0; p < 2; p++) for (int q = p + 1; q < 3; q++) {
            if (fabs(a[p][q]) < 1e-300) continue;
            double th = 0.5 * (a[q][q] - a[p][p]) / a[p][q];
            double t = (th >= 0 ? 1 : -1) / (fabs(th) + sqrt(th * th + 1));
            double c = 1 / sqrt(t * t + 1), s = t * c;
            for (int k = 0; k < 3; k++) {
                double akp = a[k][p], akq = a[k][q];
                a[k][p] = c * akp - s * akq; a[k][q] = s * akp + c * akq;
            }
            for (int k = 0; k < 3; k++) {
                double apk = a[p][k], aqk = a[q][k];
                a[p][k] = c * apk - s * aqk; a[q][k] = s * apk + c * aqk;
            }
            for (int k = 0; k < 3; k++) {
                double vkp = v[k][p], vkq = v[k][q];
                v[k][p] = c * vkp - s * vkq; v[k][q] = s * vkp + c * vkq;
            }
        }
    }
    int idx[3] = { 0, 1, 2 };
    for (int i = 0; i < 3; i++) for (int j = i + 1; j < 3; j++)
        if (a[idx[j]][idx[j]] < a[idx[i]][idx[i]]) { int t = idx[i]; idx[i] = idx[j]; idx[j] = t; }
    for (int i = 0; i < 3; i++) {
        val[i] = a[idx[i]][idx[i]];
        vec[i] = vunit(v3(v[0][idx[i]], v[1][idx[i]], v[2][idx[i]]));
    }
}

static PNT3D centroid(const PNT3D *p, size_t n)
{
    PNT3D c = v3(0, 0, 0);
    for (size_t i = 0; i < n; i++) c = vadd(c, p[i]);
    return n ? vmul(c, 1.0 / n) : c;
}

static void covariance(const PNT3D *p, size_t n, PNT3D c, double m[3][3])
{
    memset(m, 0, 9 * sizeof(double));
    for (size_t i = 0; i < n; i++) {
        double q[3] = { p[i].x - c.x, p[i].y - c.y, p[i].z - c.z };
        for (int a = 0; a < 3; a++) for (int b = 0; b < 3; b++) m[a][b] += q[a] * q[b];
    }
}

int fit_plane(const PNT3D *p, size_t n, PNT3D *c, PNT3D *nrm, double *rms)
{
    if (n < 3) return CW_FAIL;
    double m[3][3], val[3]; PNT3D vec[3];
    *c = centroid(p, n);
    covariance(p, n, *c, m);
    eig_sym3(m, val, vec);
    if (val[1] <= 1e-18) return CW_FAIL;           /* collinear */
    *nrm = vec[0];
    if (rms) { double s = 0; for (size_t i = 0; i < n; i++) { double d = vdot(vsub(p[i], *c), *nrm); s += d * d; } *rms = sqrt(s / n); }
    return CW_OK;
}

int fit_line(const PNT3D *p, size_t n, PNT3D *c, PNT3D *dir)
{
    if (n < 2) return CW_FAIL;
    double m[3][3], val[3]; PNT3D vec[3];
    *c = centroid(p, n);
    covariance(p, n, *c, m);
    eig_sym3(m, val, vec);
    if (val[2] <= 1e-18) return CW_FAIL;
    *dir = vec[2];
    return CW_OK;
}

static int solve3(double A[3][3], double b[3], double x[3])
{
    double det = A[0][0] * (A[1][1] * A[2][2] - A[1][2] * A[2][1]) - A[0][1] * (A[1][0] * A[2][2] - A[1][2] * A[2][0]) + A[0][2] * (A[1][0] * A[2][1] - A[1][1] * A[2][0]);
    if (fabs(det) < 1e-300) return 0;
    for (int k = 0; k < 3; k++) {
        double M[3][3];
        memcpy(M, A, sizeof M);
        for (int i = 0; i < 3; i++) M[i][k] = b[i];
        x[k] = (M[0][0] * (M[1][1] * M[2][2] - M[1][2] * M[2][1]) - M[0][1] * (M[1][0] * M[2][2] - M[1][2] * M[2][0]) + M[0][2] * (M[1][0] * M[2][1] - M[1][1] * M[2][0])) / det;
    }
    return 1;
}

/* Kasa algebraic fit, then Gauss-Newton on the geometric distances */
int fit_circle2d(const double *xy, size_t n, double *cx, double *cy, double *r, double *rms)
{
    if (n < 3) return CW_FAIL;
    double mx = 0, my = 0;
    for (size_t i = 0; i < n; i++) { mx += xy[2 * i]; my += xy[2 * i + 1]; }
    mx /= n; my /= n;
    double A[3][3] = { { 0 } }, b[3] = { 0 }, x[3];
    for (size_t i = 0; i < n; i++) {
        double u = xy[2 * i] - mx, v = xy[2 * i + 1] - my, w = -(u * u + v * v), row[3] = { u, v, 1 };
        for (int a = 0; a < 3; a++) { b[a] += row[a] * w; for (int c = 0; c < 3; c++) A[a][c] += row[a] * row[c]; }
    }
    if (!solve3(A, b, x)) return CW_FAIL;
    double a0 = -x[0] / 2, b0 = -x[1] / 2, r2 = a0 * a0 + b0 * b0 - x[2];
    if (!(r2 > 0)) return CW_FAIL;
    double R = sqrt(r2);
    for (int it = 0; it < 20; it++) {
        double J[3][3] = { { 0 } }, g[3] = { 0 }, dx[3];
        for (size_t i = 0; i < n; i++) {
            double u = xy[2 * i] - mx - a0, v = xy[2 * i + 1] - my - b0, d = hypot(u, v);
            if (d < 1e-15) continue;
            double row[3] = { -u / d, -v / d, -1 }, res = d - R;
            for (int p = 0; p < 3; p++) { g[p] -= row[p] * res; for (int q = 0; q < 3; q++) J[p][q] += row[p] * row[q]; }
        }
        if (!solve3(J, g, dx)) break;
        a0 += dx[0]; b0 += dx[1]; R += dx[2];
        if (fabs(dx[0]) + fabs(dx[1]) + fabs(dx[2]) < 1e-12 * (1 + R)) break;
    }
    R = fabs(R);
    *cx = a0 + mx; *cy = b0 + my; *r = R;
    if (rms) {
        double s = 0;
        for (size_t i = 0; i < n; i++) { double d = hypot(xy[2 * i] - *cx, xy[2 * i + 1] - *cy) - R; s += d * d; }
        *rms = sqrt(s / n);
    }
    return CW_OK;
}

int circum2d(double ax, double ay, double bx, double by, double cx, double cy, double *ox, double *oy, double *r)
{
    double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
    double scale = fabs(bx - ax) + fabs(by - ay) + fabs(cx - ax) + fabs(cy - ay);
    if (fabs(d) <= 1e-12 * scale * scale) return CW_FAIL;
    double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
    *ox = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
    *oy = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
    *r = hypot(ax - *ox, ay - *oy);
    return CW_OK;
}

/* ---- point sets ---- */
typedef struct { PNT3D *p; size_t n, cap; } PSet;
static void ps_add(PSet *s, PNT3D p)
{
    if (s->n == s->cap) { s->cap = s->cap ? 2 * s->cap : 256; s->p = realloc(s->p, s->cap * sizeof(PNT3D)); }
    s->p[s->n++] = p;
}
static PSet gather_sphere(PNT3D c, double R)
{
    PSet s = { 0 };
    for (size_t i = 0; i < cw.n; i++) if (cw_passes(i) && vlen(vsub(cw_pt(i), c)) <= R) ps_add(&s, cw_pt(i));
    return s;
}
static PSet gather_fence(int view, int npoint, const int32_t *ptlist)
{
    PSet s = { 0 };
    size_t k, *idx = cw_fence_points(view, npoint, ptlist, &k);
    for (size_t i = 0; i < k; i++) ps_add(&s, cw_pt(idx[i]));
    free(idx);
    return s;
}
static double tol_from_rms(double rms, double fallback) { return rms > 0 ? 2 * rms : fallback; }

/* ---- cylinders ---- */
static void basis(PNT3D a, PNT3D *e1, PNT3D *e2) { *e1 = vperp(a); *e2 = vcross(a, *e1); }

/* circle of the points projected along axis a; centre lifted back to 3D */
static int circle_along(const PNT3D *p, size_t n, PNT3D c, PNT3D a, PNT3D *axisPt, double *r, double *rms)
{
    PNT3D e1, e2;
    basis(a, &e1, &e2);
    double *xy = malloc(2 * n * sizeof(double)), cx, cy;
    for (size_t i = 0; i < n; i++) { PNT3D q = vsub(p[i], c); xy[2 * i] = vdot(q, e1); xy[2 * i + 1] = vdot(q, e2); }
    int ok = fit_circle2d(xy, n, &cx, &cy, r, rms);
    free(xy);
    if (ok != CW_OK) return ok;
    *axisPt = vadd(c, vadd(vmul(e1, cx), vmul(e2, cy)));
    return CW_OK;
}

/* axis among the covariance eigenvectors, refined by a local search over small tilts */
static int cyl_fit(const PNT3D *p, size_t n, double maxR, PNT3D *axisPt, PNT3D *axis, double *r, double *rms)
{
    if (n < 6) return CW_FAIL;
    double m[3][3], val[3]; PNT3D vec[3];
    PNT3D c = centroid(p, n);
    covariance(p, n, c, m);
    eig_sym3(m, val, vec);
    double best = INFINITY;
    for (int k = 0; k < 3; k++) {
        PNT3D ap; double rr, e;
        if (circle_along(p, n, c, vec[k], &ap, &rr, &e) == CW_OK && rr < maxR && e < best) {
            best = e; *axis = vec[k]; *axisPt = ap; *r = rr;
        }
    }
    if (!isfinite(best)) return CW_FAIL;
    for (double step = 2.0 * M_PI / 180; step > 0.02 * M_PI / 180; step /= 4) {
        int improved = 1;
        while (improved) {
            improved = 0;
            PNT3D e1, e2, base = *axis;
            basis(base, &e1, &e2);
            for (int i = -1; i <= 1; i++) for (int j = -1; j <= 1; j++) {
                if (!i && !j) continue;
                PNT3D a = vunit(vadd(base, vadd(vmul(e1, tan(i * step)), vmul(e2, tan(j * step)))));
                PNT3D ap; double rr, e;
                if (circle_along(p, n, c, a, &ap, &rr, &e) == CW_OK && rr < maxR && e < best - 1e-15) {
                    best = e; *axis = a; *axisPt = ap; *r = rr; improved = 1;
                }
            }
        }
    }
    *rms = best;
    return CW_OK;
}

static double radial(PNT3D p, PNT3D ap, PNT3D a, double *t)
{
    PNT3D q = vsub(p, ap);
    double s = vdot(q, a);
    if (t) *t = s;
    return vlen(vsub(q, vmul(a, s)));
}

static int cmp_d(const void *a, const void *b) { double x = *(const double *)a, y = *(const double *)b; return x < y ? -1 : x > y; }

/* axial extent of the inliers around t0, walking out while the gaps stay below `gap` */
static void extent_from(double *t, size_t n, double t0, double gap, double *tmin, double *tmax)
{
    qsort(t, n, sizeof(double), cmp_d);
    size_t k = 0;
    while (k + 1 < n && t[k] < t0) k++;
    size_t lo = k, hi = k;
    while (lo > 0 && t[lo] - t[lo - 1] <= gap) lo--;
    while (hi + 1 < n && t[hi + 1] - t[hi] <= gap) hi++;
    *tmin = t[lo]; *tmax = t[hi];
}

static PNT3D orient(PNT3D a) { return (a.z < -1e-9 || (fabs(a.z) <= 1e-9 && (a.x < 0 || (a.x == 0 && a.y < 0)))) ? vmul(a, -1) : a; }

/* cylinder through the seed: fits on spheres of growing size around it (so nearby floors or walls
   do not dominate), each trimmed to its inliers; the one explaining most points near the seed wins */
static int cyl_from_seed(PNT3D seed, double rmsError, PNT3D *apOut, PNT3D *aOut, double *rOut)
{
    static const double scales[] = { 0.1, 0.2, 0.35, 0.5 };
    double R0 = 0.5 * cw_length_scale();
    PSet big = gather_sphere(seed, R0);
    size_t bestScore = 0;
    for (int k = 0; k < 4; k++) {
        double R = scales[k] * cw_length_scale();
        PSet nb = gather_sphere(seed, R);
        PNT3D ap, a; double r, e;
        if (nb.n >= 20 && cyl_fit(nb.p, nb.n, 4 * R, &ap, &a, &r, &e) == CW_OK) {
            for (int round = 0; round < 2; round++) {
                double lim = fmax(tol_from_rms(rmsError, 0.05 * r), 2 * e);
                size_t m = 0;
                for (size_t i = 0; i < nb.n; i++) if (fabs(radial(nb.p[i], ap, a, NULL) - r) <= lim) nb.p[m++] = nb.p[i];
                if (m < 20 || m == nb.n) { nb.n = m; break; }
                nb.n = m;
                if (cyl_fit(nb.p, nb.n, 4 * R, &ap, &a, &r, &e) != CW_OK) { nb.n = 0; break; }
            }
            double thr = tol_from_rms(rmsError, 0.05 * r);
            if (nb.n >= 20 && fabs(radial(seed, ap, a, NULL) - r) <= fmax(3 * thr, 0.1 * r)) {
                size_t score = 0;
                for (size_t i = 0; i < big.n; i++) if (fabs(radial(big.p[i], ap, a, NULL) - r) <= thr) score++;
                if (score > bestScore) { bestScore = score; *apOut = ap; *aOut = a; *rOut = r; }
            }
        }
        free(nb.p);
    }
    free(big.p);
    return bestScore >= 20 ? CW_OK : CW_FAIL;
}

CW_EXPORT int32_t CwApi_GrowCylinderA(const PNT3D *seeds, int32_t nseed, double rmsError, PNT3D *pStart, PNT3D *pEnd, double *pRadius)
{
    if (!seeds || nseed < 1) return CW_FAIL;
    cw_lock();
    double R0 = 0.5 * cw_length_scale();
    PNT3D ap, a; double r, e;
    int res = CW_SILENT_FAIL;
    if (cyl_from_seed(seeds[0], rmsError, &ap, &a, &r) == CW_OK) {
        double thr = tol_from_rms(rmsError, 0.05 * r);
        /* grow along the axis over the whole cloud */
        PSet in = { 0 };
        double *t = malloc((cw.n ? cw.n : 1) * sizeof(double)), t0, tmin, tmax;
        size_t k = 0;
        radial(seeds[0], ap, a, &t0);
        for (size_t i = 0; i < cw.n; i++) {
            double tt;
            if (cw_passes(i) && fabs(radial(cw_pt(i), ap, a, &tt) - r) <= thr) t[k++] = tt;
        }
        if (k) {
            extent_from(t, k, t0, fmax(r, 0.1 * R0), &tmin, &tmax);
            for (size_t i = 0; i < cw.n; i++) {
                double tt;
                if (cw_passes(i) && fabs(radial(cw_pt(i), ap, a, &tt) - r) <= thr && tt >= tmin && tt <= tmax) ps_add(&in, cw_pt(i));
            }
        }
        if (in.n >= 20 && cyl_fit(in.p, in.n, 4 * r + R0, &ap, &a, &r, &e) == CW_OK) {
            a = orient(a);
            tmin = INFINITY; tmax = -INFINITY;
            for (size_t i = 0; i < in.n; i++) { double tt; radial(in.p[i], ap, a, &tt); if (tt < tmin) tmin = tt; if (tt > tmax) tmax = tt; }
            *pStart = vadd(ap, vmul(a, tmin)); *pEnd = vadd(ap, vmul(a, tmax)); *pRadius = r;
            res = CW_OK;
        }
        free(in.p); free(t);
    }
    cw_unlock();
    return res;
}

static int cmp_depth(const void *a, const void *b) { double x = ((const double *)a)[0], y = ((const double *)b)[0]; return x < y ? -1 : x > y; }

/* the fenced points of the layer nearest the camera (depth gaps over 0.1 m end it) */
static void front_layer(int view, PSet *s)
{
    CwView *v = cw_view(view, 0);
    if (!v || !v->hasCam || s->n < 2) return;
    double *d = malloc(s->n * 2 * sizeof(double));
    PNT3D dir = vunit(v->cam.viewDir);
    for (size_t i = 0; i < s->n; i++) { d[2 * i] = vdot(vsub(s->p[i], v->cam.eye), dir); d[2 * i + 1] = (double)i; }
    qsort(d, s->n, 2 * sizeof(double), cmp_depth);
    size_t k = 1;
    while (k < s->n && d[2 * k] - d[2 * (k - 1)] <= 0.1 * cw_length_scale()) k++;
    double lim = d[2 * (k - 1)];
    size_t m = 0;
    for (size_t i = 0; i < s->n; i++) if (vdot(vsub(s->p[i], v->cam.eye), dir) <= lim) s->p[m++] = s->p[i];
    s->n = m;
    free(d);
}

CW_EXPORT int32_t CwApi_FitFenceCylinder(int32_t view, int32_t npoint, const int32_t *ptlist, double rmsError,
                                         PNT3D *pStart, PNT3D *pEnd, double *pRadius, double *deviation)
{
    cw_lock();
    PSet s = gather_fence(view, npoint, ptlist);
    front_layer(view, &s);
    int res = CW_FAIL;
    PNT3D ap, a; double r, e;
    if (s.n >= 20) {
        PNT3D lo = s.p[0], hi = s.p[0];
        for (size_t i = 1; i < s.n; i++) { PNT3D p = s.p[i]; lo = v3(fmin(lo.x, p.x), fmin(lo.y, p.y), fmin(lo.z, p.z)); hi = v3(fmax(hi.x, p.x), fmax(hi.y, p.y), fmax(hi.z, p.z)); }
        double diag = vlen(vsub(hi, lo));
        res = CW_SILENT_FAIL;
        if (cyl_fit(s.p, s.n, 4 * diag, &ap, &a, &r, &e) == CW_OK) {
            double thr = tol_from_rms(rmsError, 0.05 * r);
            PSet in = { 0 };
            for (size_t i = 0; i < s.n; i++) if (fabs(radial(s.p[i], ap, a, NULL) - r) <= fmax(thr, 2 * e)) ps_add(&in, s.p[i]);
            if (in.n >= 20 && cyl_fit(in.p, in.n, 4 * diag, &ap, &a, &r, &e) == CW_OK) {
                a = orient(a);
                double tmin = INFINITY, tmax = -INFINITY;
                for (size_t i = 0; i < in.n; i++) { double tt; radial(in.p[i], ap, a, &tt); if (tt < tmin) tmin = tt; if (tt > tmax) tmax = tt; }
                *pStart = vadd(ap, vmul(a, tmin)); *pEnd = vadd(ap, vmul(a, tmax)); *pRadius = r;
                if (deviation) *deviation = e;
                res = CW_OK;
            }
            free(in.p);
        }
    }
    free(s.p);
    cw_unlock();
    return res;
}

/* consecutive axes meet at the midpoint of their common perpendicular, which replaces each
   axis's end nearer to it; radii stay */
CW_EXPORT int32_t CwApi_ConnectCylinders(int32_t n, PNT3D *pts, double *radii)
{
    (void)radii;
    if (n < 2 || !pts) return CW_FAIL;
    for (int i = 0; i + 1 < n; i++) {
        PNT3D p1 = pts[2 * i], d1 = vsub(pts[2 * i + 1], p1), p2 = pts[2 * i + 2], d2 = vsub(pts[2 * i + 3], p2);
        double a = vdot(d1, d1), b = vdot(d1, d2), c = vdot(d2, d2), den = a * c - b * b;
        if (a <= 0 || c <= 0 || den <= 1e-12 * a * c) return CW_FAIL;
        PNT3D w = vsub(p1, p2);
        double d = vdot(d1, w), e = vdot(d2, w);
        double s = (b * e - c * d) / den, t = (a * e - b * d) / den;
        PNT3D m = vmul(vadd(vadd(p1, vmul(d1, s)), vadd(p2, vmul(d2, t))), 0.5);
        int e1 = vlen(vsub(pts[2 * i + 1], m)) <= vlen(vsub(pts[2 * i], m)) ? 2 * i + 1 : 2 * i;
        int e2 = vlen(vsub(pts[2 * i + 2], m)) <= vlen(vsub(pts[2 * i + 3], m)) ? 2 * i + 2 : 2 * i + 3;
        pts[e1] = m;
        pts[e2] = m;
    }
    return CW_OK;
}

/* ---- planar patches ---- */
static PNT3D view_eye_dir(PNT3D at)
{
    CwView *v = cw.activeView >= 0 ? cw_view(cw.activeView, 0) : NULL;
    if (!v || !v->hasCam) return v3(0, 0, 0);
    return v->cam.isPerspective ? vsub(v->cam.eye, at) : vmul(v->cam.viewDir, -1);
}

/* floors face up; others face the active view's camera */
static PNT3D orient_normal(PNT3D n, PNT3D at)
{
    if (fabs(n.z) >= 0.7) return n.z < 0 ? vmul(n, -1) : n;
    PNT3D e = view_eye_dir(at);
    return vdot(n, e) < 0 ? vmul(n, -1) : n;
}

/* in-plane frame: U up (projection of +Z), R = U x n (right for a viewer facing -n); for
   near-horizontal planes R is the points' principal direction */
static void plane_frame(PNT3D n, const PNT3D *p, size_t np, PNT3D *R, PNT3D *U)
{
    PNT3D z = v3(0, 0, 1);
    if (fabs(n.z) < 0.9) {
        *U = vunit(vsub(z, vmul(n, n.z)));
        *R = vcross(*U, n);
        return;
    }
    PNT3D c, d;
    if (p && fit_line(p, np, &c, &d) == CW_OK) *R = vunit(vsub(d, vmul(n, vdot(d, n))));
    else *R = vperp(n);
    if (vlen(*R) == 0) *R = vperp(n);
    *U = vcross(n, *R);
}

typedef struct { double a, b; } P2;
static int cmp_p2(const void *x, const void *y)
{
    const P2 *p = x, *q = y;
    return p->a < q->a ? -1 : p->a > q->a ? 1 : (p->b < q->b ? -1 : p->b > q->b);
}
static double cross2(P2 o, P2 a, P2 b) { return (a.a - o.a) * (b.b - o.b) - (a.b - o.b) * (b.a - o.a); }

/* convex hull of q (sorted in place) into h (room for 2n + 2 points); returns its size */
static int hull2(P2 *q, size_t n, P2 *h)
{
    int k = 0;
    qsort(q, n, sizeof(P2), cmp_p2);
    for (size_t i = 0; i < n; i++) { while (k >= 2 && cross2(h[k - 2], h[k - 1], q[i]) <= 0) k--; h[k++] = q[i]; }
    for (long i = (long)n - 2, t = k + 1; i >= 0; i--) { while (k >= t && cross2(h[k - 2], h[k - 1], q[i]) <= 0) k--; h[k++] = q[i]; }
    return k > 1 ? k - 1 : k;
}

/* side direction of the minimum-area rectangle around the hull h (one side lies on a hull edge),
   turned to within 45 degrees of the first axis; 0 when the hull has no area */
static int min_rect_dir(const P2 *h, int k, double *dx, double *dy)
{
    double best = INFINITY;
    for (int i = 0; i < k && k >= 3; i++) {
        double ex = h[(i + 1) % k].a - h[i].a, ey = h[(i + 1) % k].b - h[i].b, len = hypot(ex, ey);
        if (len == 0) continue;
        ex /= len; ey /= len;
        for (int turn = 0; turn < 3 && ex < fabs(ey); turn++) { double t = ex; ex = ey; ey = -t; }
        double umin = INFINITY, umax = -INFINITY, vmin = INFINITY, vmax = -INFINITY;
        for (int j = 0; j < k; j++) {
            double u = h[j].a * ex + h[j].b * ey, v = h[j].b * ex - h[j].a * ey;
            umin = fmin(umin, u); umax = fmax(umax, u); vmin = fmin(vmin, v); vmax = fmax(vmax, v);
        }
        double area = (umax - umin) * (vmax - vmin);
        if (area < best * (1 - 1e-9)) { best = area; *dx = ex; *dy = ey; }
    }
    return best > 0 && isfinite(best);
}

/* resShape 1: the minimum-area rectangle around the hull, its side nearest R taken as "right":
   left-up, right-up, right-down, left-down; 0: convex hull */
static int patch_boundary(const PNT3D *p, size_t n, PNT3D c, PNT3D nrm, int resShape, int32_t *nV, void **pV)
{
    PNT3D R, U;
    plane_frame(nrm, p, n, &R, &U);
    P2 *q = malloc((n + 1) * sizeof(P2)), *h = malloc((2 * n + 4) * sizeof(P2));
    for (size_t i = 0; i < n; i++) {
        PNT3D d = vsub(p[i], c);
        q[i].a = vdot(d, R); q[i].b = vdot(d, U);
    }
    int k = hull2(q, n, h);
    double ex, ey;
    if (resShape == 1 && min_rect_dir(h, k, &ex, &ey)) {
        double umin = INFINITY, umax = -INFINITY, vmin = INFINITY, vmax = -INFINITY;
        for (int j = 0; j < k; j++) {
            double u = h[j].a * ex + h[j].b * ey, v = h[j].b * ex - h[j].a * ey;
            umin = fmin(umin, u); umax = fmax(umax, u); vmin = fmin(vmin, v); vmax = fmax(vmax, v);
        }
        double us[4] = { umin, umax, umax, umin }, vs[4] = { vmax, vmax, vmin, vmin };
        for (int j = 0; j < 4; j++) { h[j].a = us[j] * ex - vs[j] * ey; h[j].b = us[j] * ey + vs[j] * ex; }
        k = 4;
    }
    double *buf = malloc((k ? k : 1) * 3 * sizeof(double));
    for (int i = 0; i < k; i++) {
        PNT3D v = vadd(c, vadd(vmul(R, h[i].a), vmul(U, h[i].b)));
        buf[3 * i] = v.x; buf[3 * i + 1] = v.y; buf[3 * i + 2] = v.z;
    }
    free(q); free(h);
    *nV = k; *pV = buf;
    return k >= 3 ? CW_OK : CW_FAIL;
}

/* the plane through three of the points with the most points within thr (fixed pseudo-random
   samples, so the same points give the same answer); with a seed, only planes through it */
static int plane_consensus(const PSet *s, double thr, const PNT3D *seed, PNT3D *c, PNT3D *n)
{
    uint32_t st = 12345u;
    size_t best = 0;
    for (int it = 0; it < 200 && s->n >= 3; it++) {
        size_t i[3];
        for (int k = 0; k < 3; k++) { st = st * 1664525u + 1013904223u; i[k] = (st >> 8) % s->n; }
        PNT3D nn = vunit(vcross(vsub(s->p[i[1]], s->p[i[0]]), vsub(s->p[i[2]], s->p[i[0]])));
        if (vlen(nn) == 0 || (seed && fabs(vdot(vsub(*seed, s->p[i[0]]), nn)) > 3 * thr)) continue;
        size_t k = 0;
        for (size_t j = 0; j < s->n; j++) if (fabs(vdot(vsub(s->p[j], s->p[i[0]]), nn)) <= thr) k++;
        if (k > best) { best = k; *c = s->p[i[0]]; *n = nn; }
    }
    return best >= 3 ? CW_OK : CW_FAIL;
}

/* the dominant plane: consensus, then keep |d| <= max(thr, 2.5 rms) and refit, a few rounds */
static int plane_inliers(PSet *s, double thr, const PNT3D *seed, PNT3D *c, PNT3D *n, double *rms)
{
    if (plane_consensus(s, thr, seed, c, n) == CW_OK) {
        size_t k = 0;
        for (size_t i = 0; i < s->n; i++) if (fabs(vdot(vsub(s->p[i], *c), *n)) <= thr) s->p[k++] = s->p[i];
        s->n = k;
    }
    if (fit_plane(s->p, s->n, c, n, rms) != CW_OK) return CW_FAIL;
    for (int it = 0; it < 5; it++) {
        double lim = fmax(thr, 2.5 * *rms);
        size_t k = 0;
        for (size_t i = 0; i < s->n; i++) if (fabs(vdot(vsub(s->p[i], *c), *n)) <= lim) s->p[k++] = s->p[i];
        int same = k == s->n;
        s->n = k;
        if (fit_plane(s->p, s->n, c, n, rms) != CW_OK) return CW_FAIL;
        if (same && *rms <= thr) break;
    }
    return s->n >= 10 ? CW_OK : CW_FAIL;
}

/* connected part of the plane's inliers around the seed (grid flood fill in the plane) */
static PSet grow_plane(PNT3D seed, PNT3D c, PNT3D n, double thr, double cell)
{
    PSet in = { 0 }, out = { 0 };
    for (size_t i = 0; i < cw.n; i++) if (cw_passes(i) && fabs(vdot(vsub(cw_pt(i), c), n)) <= thr) ps_add(&in, cw_pt(i));
    if (!in.n) return out;
    PNT3D R = vperp(n), U = vcross(n, R);
    double amin = INFINITY, bmin = INFINITY, amax = -INFINITY, bmax = -INFINITY;
    for (size_t i = 0; i < in.n; i++) {
        double a = vdot(in.p[i], R), b = vdot(in.p[i], U);
        amin = fmin(amin, a); amax = fmax(amax, a); bmin = fmin(bmin, b); bmax = fmax(bmax, b);
    }
    while ((amax - amin) / cell * (bmax - bmin) / cell > 4e6) cell *= 2;
    int W = (int)((amax - amin) / cell) + 1, H = (int)((bmax - bmin) / cell) + 1;
    unsigned char *g = calloc((size_t)W * H, 1);
    int *st = malloc((size_t)W * H * sizeof(int));
    for (size_t i = 0; i < in.n; i++) g[(int)((vdot(in.p[i], U) - bmin) / cell) * W + (int)((vdot(in.p[i], R) - amin) / cell)] = 1;
    int sa = (int)floor((vdot(seed, R) - amin) / cell), sb = (int)floor((vdot(seed, U) - bmin) / cell);
    /* start from the occupied cell nearest the seed */
    int best = -1; double bd = INFINITY;
    for (int y = sb - 3; y <= sb + 3; y++) for (int x = sa - 3; x <= sa + 3; x++)
        if (x >= 0 && y >= 0 && x < W && y < H && g[y * W + x] && hypot(x - sa, y - sb) < bd) { bd = hypot(x - sa, y - sb); best = y * W + x; }
    if (best >= 0) {
        int sp = 0;
        st[sp++] = best; g[best] = 2;
        while (sp) {
            int cidx = st[--sp], x = cidx % W, y = cidx / W;
            for (int dy = -1; dy <= 1; dy++) for (int dx = -1; dx <= 1; dx++) {
                int xx = x + dx, yy = y + dy;
                if (xx < 0 || yy < 0 || xx >= W || yy >= H || g[yy * W + xx] != 1) continue;
                g[yy * W + xx] = 2; st[sp++] = yy * W + xx;
            }
        }
        for (size_t i = 0; i < in.n; i++)
            if (g[(int)((vdot(in.p[i], U) - bmin) / cell) * W + (int)((vdot(in.p[i], R) - amin) / cell)] == 2) ps_add(&out, in.p[i]);
    }
    free(g); free(st); free(in.p);
    return out;
}

static double spacing(size_t n, double area) { return n ? sqrt(area / n) : 0; }

static int patch_result(PSet *s, double rmsError, const PNT3D *seed, int resShape, int32_t *nVertex, void **pVertices, PNT3D *origin, PNT3D *normal, double *dev)
{
    PNT3D c, n; double rms;
    if (plane_inliers(s, tol_from_rms(rmsError, 0.02), seed, &c, &n, &rms) != CW_OK) return CW_SILENT_FAIL;
    n = orient_normal(n, c);
    if (patch_boundary(s->p, s->n, c, n, resShape, nVertex, pVertices) != CW_OK) { free(*pVertices); *pVertices = NULL; *nVertex = 0; return CW_SILENT_FAIL; }
    *origin = c; *normal = n;
    if (dev) *dev = rms;
    return CW_OK;
}

CW_EXPORT int32_t CwApi_GrowPatchA(const PNT3D *seeds, int32_t nseed, double rmsError, int32_t resShape,
                                   int32_t *nVertex, void **pVertices, PNT3D *origin, PNT3D *normal)
{
    *nVertex = 0; *pVertices = NULL;
    if (!seeds || nseed < 1) return CW_FAIL;
    cw_lock();
    double R0 = 0.5 * cw_length_scale();
    PSet nb = gather_sphere(seeds[0], R0);
    PNT3D c, n; double rms;
    int res = CW_SILENT_FAIL;
    if (nb.n >= 10 && plane_inliers(&nb, tol_from_rms(rmsError, 0.02), &seeds[0], &c, &n, &rms) == CW_OK) {
        double cell = fmax(3 * spacing(nb.n, M_PI * R0 * R0), 0.05);
        PSet g = grow_plane(seeds[0], c, n, fmax(tol_from_rms(rmsError, 0.02), 2.5 * rms), cell);
        if (g.n >= 10) res = patch_result(&g, rmsError, &seeds[0], resShape, nVertex, pVertices, origin, normal, NULL);
        free(g.p);
    }
    free(nb.p);
    cw_unlock();
    return res;
}

CW_EXPORT int32_t CwApi_GrowPatchInRangeA(const PNT3D *seeds, int32_t nseed, double searchRange, double rmsError, int32_t resShape,
                                          int32_t *nVertex, void **pVertices, PNT3D *origin, PNT3D *normal)
{
    *nVertex = 0; *pVertices = NULL;
    if (!seeds || nseed < 1 || !(searchRange > 0)) return CW_FAIL;
    cw_lock();
    PSet nb = gather_sphere(seeds[0], searchRange);
    int res = nb.n >= 10 ? patch_result(&nb, rmsError, &seeds[0], resShape, nVertex, pVertices, origin, normal, NULL) : CW_SILENT_FAIL;
    free(nb.p);
    cw_unlock();
    return res;
}

CW_EXPORT int32_t CwApi_FitFencePatch(int32_t view, int32_t npoint, const int32_t *ptlist, double rmsError, int32_t resShape,
                                      int32_t *nVertex, void **pVertices, PNT3D *origin, PNT3D *normal, double *deviation)
{
    *nVertex = 0; *pVertices = NULL;
    cw_lock();
    PSet s = gather_fence(view, npoint, ptlist);
    int res = s.n >= 10 ? patch_result(&s, rmsError, NULL, resShape, nVertex, pVertices, origin, normal, deviation) : CW_FAIL;
    free(s.p);
    cw_unlock();
    return res;
}

/* ---- windows and doors ----
   The wall plane has the given normal and the densest offset among the points; the points within
   a band of it are rasterised in the plane, and the opening is an empty axis-aligned rectangle
   (up = projection of +Z): for a pick the maximal one grown from the seed, for a fence the largest
   inside the fence. */
typedef struct { PNT3D n, R, U; double d0, amin, bmin, cell; int W, H; unsigned char *occ; } Wall;

static int wall_build(const PSet *s, PNT3D n, Wall *w)
{
    if (s->n < 20) return CW_FAIL;
    double bin = 0.05, dmin = INFINITY, dmax = -INFINITY;
    for (size_t i = 0; i < s->n; i++) { double d = vdot(s->p[i], n); dmin = fmin(dmin, d); dmax = fmax(dmax, d); }
    int nb = (int)((dmax - dmin) / bin) + 1, bi = 0;
    if (nb > 100000) { bin = (dmax - dmin) / 100000; nb = 100001; }
    int *h = calloc(nb, sizeof(int));
    for (size_t i = 0; i < s->n; i++) h[(int)((vdot(s->p[i], n) - dmin) / bin)]++;
    for (int i = 1; i < nb; i++) if (h[i] > h[bi]) bi = i;
    free(h);
    double band = 0.1, sum = 0, d0 = dmin + (bi + 0.5) * bin;
    size_t k = 0;
    for (size_t i = 0; i < s->n; i++) { double d = vdot(s->p[i], n); if (fabs(d - d0) <= band) { sum += d; k++; } }
    if (k < 20) return CW_FAIL;
    w->n = n; w->d0 = sum / k;
    w->U = vunit(vsub(v3(0, 0, 1), vmul(n, n.z)));
    if (vlen(w->U) == 0) w->U = vperp(n);
    w->R = vcross(w->U, n);
    double amin = INFINITY, amax = -INFINITY, bmin = INFINITY, bmax = -INFINITY;
    for (size_t i = 0; i < s->n; i++) {
        if (fabs(vdot(s->p[i], n) - w->d0) > band) continue;
        double a = vdot(s->p[i], w->R), b = vdot(s->p[i], w->U);
        amin = fmin(amin, a); amax = fmax(amax, a); bmin = fmin(bmin, b); bmax = fmax(bmax, b);
    }
    double area = fmax((amax - amin) * (bmax - bmin), 1e-6);
    w->cell = fmax(0.02 * cw_length_scale(), 2 * spacing(k, area));
    while ((amax - amin) / w->cell * (bmax - bmin) / w->cell > 1e6) w->cell *= 2;
    w->amin = amin; w->bmin = bmin;
    w->W = (int)((amax - amin) / w->cell) + 1; w->H = (int)((bmax - bmin) / w->cell) + 1;
    w->occ = calloc((size_t)w->W * w->H, 1);
    for (size_t i = 0; i < s->n; i++) {
        if (fabs(vdot(s->p[i], n) - w->d0) > band) continue;
        int x = (int)((vdot(s->p[i], w->R) - amin) / w->cell), y = (int)((vdot(s->p[i], w->U) - bmin) / w->cell);
        w->occ[y * w->W + x] = 1;
    }
    return CW_OK;
}

static PNT3D wall_pt(const Wall *w, double a, double b) { return vadd(vmul(w->n, w->d0), vadd(vmul(w->R, a), vmul(w->U, b))); }

/* the cell rectangle, with each side moved to the nearest wall point beyond it */
static int wall_result(const Wall *w, const PSet *s, int x0, int y0, int x1, int y1, CYWINDOWINFO *res)
{
    if (x1 - x0 < 1 || y1 - y0 < 1 || (x0 == 0 && y0 == 0 && x1 == w->W - 1 && y1 == w->H - 1)) return CW_FAIL;
    double a0 = w->amin + x0 * w->cell, a1 = w->amin + (x1 + 1) * w->cell;
    double b0 = w->bmin + y0 * w->cell, b1 = w->bmin + (y1 + 1) * w->cell;
    double na0 = a0 - w->cell, na1 = a1 + w->cell, nb0 = b0 - w->cell, nb1 = b1 + w->cell;
    for (size_t i = 0; i < s->n; i++) {
        if (fabs(vdot(s->p[i], w->n) - w->d0) > 0.1) continue;
        double a = vdot(s->p[i], w->R), b = vdot(s->p[i], w->U);
        if (b > b0 && b < b1) { if (a <= a0 + 0.5 * w->cell && a > na0) na0 = a; if (a >= a1 - 0.5 * w->cell && a < na1) na1 = a; }
        if (a > a0 && a < a1) { if (b <= b0 + 0.5 * w->cell && b > nb0) nb0 = b; if (b >= b1 - 0.5 * w->cell && b < nb1) nb1 = b; }
    }
    if (x0 > 0) a0 = na0;
    if (x1 < w->W - 1) a1 = na1;
    if (y0 > 0) b0 = nb0;
    if (y1 < w->H - 1) b1 = nb1;
    memset(res, 0, sizeof *res);
    res->LeftUpPoint = wall_pt(w, a0, b1); res->RightUpPoint = wall_pt(w, a1, b1);
    res->LeftDownPoint = wall_pt(w, a0, b0); res->RightDownPoint = wall_pt(w, a1, b0);
    res->Center = wall_pt(w, 0.5 * (a0 + a1), 0.5 * (b0 + b1));
    res->Width = a1 - a0; res->Height = b1 - b0;
    return CW_OK;
}

CW_EXPORT int32_t CwApi_FitWindowPick(const PNT3D *seeds, int32_t nseed, CYWINDOWFITPARAM *par, PNT3D *wallNormal, CYWINDOWINFO *result)
{
    (void)par;
    PNT3D n = vunit(*wallNormal);
    if (!seeds || nseed < 1 || vlen(n) == 0) return CW_FAIL;
    cw_lock();
    PSet s = gather_sphere(seeds[0], 3 * cw_length_scale());
    Wall w = { 0 };
    int r = CW_FAIL;
    if (wall_build(&s, n, &w) == CW_OK) {
        int sx = (int)floor((vdot(seeds[0], w.R) - w.amin) / w.cell), sy = (int)floor((vdot(seeds[0], w.U) - w.bmin) / w.cell);
        /* nearest empty cell to the seed */
        int bx = -1, by = -1; double bd = INFINITY;
        for (int y = sy - 10; y <= sy + 10; y++) for (int x = sx - 10; x <= sx + 10; x++)
            if (x >= 0 && y >= 0 && x < w.W && y < w.H && !w.occ[y * w.W + x] && hypot(x - sx, y - sy) < bd) { bd = hypot(x - sx, y - sy); bx = x; by = y; }
        if (bx >= 0) {
            int x0 = bx, x1 = bx, y0 = by, y1 = by, grown = 1;
            while (grown) {
                grown = 0;
                for (int side = 0; side < 4; side++) {
                    int ok = 1;
                    if (side == 0 && x0 > 0) { for (int y = y0; y <= y1 && ok; y++) ok = !w.occ[y * w.W + x0 - 1]; if (ok) { x0--; grown = 1; } }
                    else if (side == 1 && x1 < w.W - 1) { for (int y = y0; y <= y1 && ok; y++) ok = !w.occ[y * w.W + x1 + 1]; if (ok) { x1++; grown = 1; } }
                    else if (side == 2 && y0 > 0) { for (int x = x0; x <= x1 && ok; x++) ok = !w.occ[(y0 - 1) * w.W + x]; if (ok) { y0--; grown = 1; } }
                    else if (side == 3 && y1 < w.H - 1) { for (int x = x0; x <= x1 && ok; x++) ok = !w.occ[(y1 + 1) * w.W + x]; if (ok) { y1++; grown = 1; } }
                }
            }
            r = wall_result(&w, &s, x0, y0, x1, y1, result);
        }
    }
    free(w.occ); free(s.p);
    cw_unlock();
    return r;
}

CW_EXPORT int32_t CwApi_FitWindowFence(int32_t view, int32_t npoint, const int32_t *ptlist, CYWINDOWFITPARAM *par, PNT3D *wallNormal, CYWINDOWINFO *result)
{
    (void)par;
    PNT3D n = vunit(*wallNormal);
    if (vlen(n) == 0 || !ptlist || npoint < 2) return CW_FAIL;
    cw_lock();
    CwView *v = cw_view(view, 0);
    PSet s = gather_fence(view, npoint, ptlist);
    Wall w = { 0 };
    int r = CW_FAIL;
    if (v && v->hasCam && wall_build(&s, n, &w) == CW_OK) {
        /* mask: empty cells whose centre projects inside the fence; largest rectangle by histograms */
        double *poly = malloc(2 * (npoint < 3 ? 4 : npoint) * sizeof(double));
        int np = npoint;
        if (npoint >= 3) for (int i = 0; i < 2 * npoint; i++) poly[i] = ptlist[i];
        else { double q[8] = { ptlist[0], ptlist[1], ptlist[2], ptlist[1], ptlist[2], ptlist[3], ptlist[0], ptlist[3] }; memcpy(poly, q, sizeof q); np = 4; }
        int *hgt = calloc(w.W, sizeof(int)), *st = malloc((w.W + 1) * sizeof(int));
        long bestA = 0; int bx0 = 0, bx1 = -1, by0 = 0, by1 = -1;
        for (int y = w.H - 1; y >= 0; y--) {
            for (int x = 0; x < w.W; x++) {
                double px, py;
                PNT3D c = wall_pt(&w, w.amin + (x + 0.5) * w.cell, w.bmin + (y + 0.5) * w.cell);
                int ok = !w.occ[y * w.W + x] && cam_project(&v->cam, c, &px, &py, NULL) && poly_contains(poly, np, px, py);
                hgt[x] = ok ? hgt[x] + 1 : 0;
            }
            int sp = 0;
            for (int x = 0; x <= w.W; x++) {
                int hx = x < w.W ? hgt[x] : 0;
                while (sp && hgt[st[sp - 1]] >= hx) {
                    int hh = hgt[st[--sp]], left = sp ? st[sp - 1] + 1 : 0;
                    long area = (long)hh * (x - left);
                    if (area > bestA) { bestA = area; bx0 = left; bx1 = x - 1; by0 = y; by1 = y + hh - 1; }
                }
                st[sp++] = x;
            }
        }
        free(hgt); free(st); free(poly);
        if (bestA > 0) r = wall_result(&w, &s, bx0, by0, bx1, by1, result);
    }
    free(w.occ); free(s.p);
    cw_unlock();
    return r;
}

/* ---- steel sections ----
   The member: the points between the picks within 0.5 m of the axis that are connected, in the
   section plane, to the picks (so a floor or wall the member stands on is left out). The axis
   runs through the member's centroids near the two picks (first guess seed0 -> seed1). Section
   frame: refX horizontal across a lying member (height upwards), for a column along a side of
   the section's minimum-area rectangle; width/height = section extents; web = extent across the
   middle band, flange = depth of the outer bands (I, T, C, L; 0 when not measurable). The axial
   extent is the run of points inside the section around the picks. For the box type 3 the ends
   lie on the section's corner (refX min, (axis x refX) min): the column, duct and cable tray
   callers shift them by half the width and height to the centre. For the steel shapes (0 wide
   flange, 1 tee, 2 channel, 4 angle) they lie on the section's centre, the extrusion axis. */
static PSet steel_member(PNT3D o, PNT3D a, double t0, double t1, const PNT3D *seeds, int nseed, double R0, double cell)
{
    PSet s = { 0 }, out = { 0 };
    PNT3D e1, e2;
    basis(a, &e1, &e2);
    for (size_t i = 0; i < cw.n; i++) {
        double tt;
        if (cw_passes(i) && radial(cw_pt(i), o, a, &tt) <= R0 && tt >= t0 && tt <= t1) ps_add(&s, cw_pt(i));
    }
    int W = (int)(2 * R0 / cell) + 1;
    unsigned char *g = calloc((size_t)W * W, 1);
    int *st = malloc((size_t)W * W * sizeof(int)), sp = 0;
#define STEEL_CELL(p, x, y) int x = (int)((vdot(vsub(p, o), e1) + R0) / cell), y = (int)((vdot(vsub(p, o), e2) + R0) / cell)
    for (size_t i = 0; i < s.n; i++) { STEEL_CELL(s.p[i], x, y); if (x >= 0 && y >= 0 && x < W && y < W) g[y * W + x] = 1; }
    /* flood fill from the occupied cells nearest the picks */
    for (int k = 0; k < nseed && k < 2; k++) {
        STEEL_CELL(seeds[k], sx, sy);
        int best = -1; double bd = INFINITY;
        for (int y = sy - 2; y <= sy + 2; y++) for (int x = sx - 2; x <= sx + 2; x++)
            if (x >= 0 && y >= 0 && x < W && y < W && g[y * W + x] && hypot(x - sx, y - sy) < bd) { bd = hypot(x - sx, y - sy); best = y * W + x; }
        if (best >= 0 && g[best] == 1) { g[best] = 2; st[sp++] = best; }
    }
    while (sp) {
        int c = st[--sp], x = c % W, y = c / W;
        for (int dy = -1; dy <= 1; dy++) for (int dx = -1; dx <= 1; dx++) {
            int xx = x + dx, yy = y + dy;
            if (xx < 0 || yy < 0 || xx >= W || yy >= W || g[yy * W + xx] != 1) continue;
            g[yy * W + xx] = 2; st[sp++] = yy * W + xx;
        }
    }
    for (size_t i = 0; i < s.n; i++) { STEEL_CELL(s.p[i], x, y); if (x >= 0 && y >= 0 && x < W && y < W && g[y * W + x] == 2) ps_add(&out, s.p[i]); }
#undef STEEL_CELL
    free(g); free(st); free(s.p);
    return out;
}

CW_EXPORT int32_t CwApi_GrowSteel(const uint16_t *catalog, const PNT3D *seeds, int32_t nseed, double rmsError, int32_t secType,
                                  PNT3D *pStart, PNT3D *pEnd, PNT3D *pRefX, double *width, double *height,
                                  double *flangeThickness, double *webThickness)
{
    (void)rmsError;
    if (!seeds || nseed < 1) return CW_FAIL;
    cw_lock();
    double R0 = 0.5 * cw_length_scale(), cell = 0.03 * cw_length_scale();
    PNT3D o = seeds[0], a;
    int res = CW_SILENT_FAIL, two = nseed >= 2 && vlen(vsub(seeds[1], seeds[0])) > 1e-9;
    if (two) a = vunit(vsub(seeds[1], seeds[0]));
    else {
        PSet nb = gather_sphere(o, R0);
        PNT3D c;
        int ok = fit_line(nb.p, nb.n, &c, &a);
        free(nb.p);
        if (ok != CW_OK) { cw_unlock(); return CW_SILENT_FAIL; }
    }
    /* the span between the picks (around the one pick) and the member's points in it */
    double t0 = two ? 0 : -0.5 * R0, t1 = two ? vdot(vsub(seeds[1], o), a) : 0.5 * R0;
    PSet s = steel_member(o, a, t0, t1, seeds, nseed, R0, cell);
    for (int it = 0; two && it < 3 && s.n >= 10; it++) {
        PNT3D c0 = v3(0, 0, 0), c1 = v3(0, 0, 0);
        size_t n0 = 0, n1 = 0;
        double third = (t1 - t0) / 3;
        for (size_t i = 0; i < s.n; i++) {
            double tt = vdot(vsub(s.p[i], o), a);
            if (tt <= t0 + third) { c0 = vadd(c0, s.p[i]); n0++; }
            else if (tt >= t1 - third) { c1 = vadd(c1, s.p[i]); n1++; }
        }
        if (n0 < 3 || n1 < 3) break;
        c0 = vmul(c0, 1.0 / n0); c1 = vmul(c1, 1.0 / n1);
        PNT3D na = vunit(vsub(c1, c0));
        if (vdot(na, a) < 0.9) break;
        o = c0; a = na;
        t0 = vdot(vsub(seeds[0], o), a); t1 = vdot(vsub(seeds[1], o), a);
        free(s.p);
        s = steel_member(o, a, t0, t1, seeds, nseed, R0, cell);
    }
    if (s.n >= 10) {
        /* section frame: width across, height up for lying members; for a column the sides of
           the section's minimum-area rectangle */
        PNT3D rx;
        if (fabs(a.z) < 0.9) {
            rx = vunit(vcross(v3(0, 0, 1), a));
            if (vcross(a, rx).z < 0) rx = vmul(rx, -1);
        } else {
            PNT3D e1, e2;
            basis(a, &e1, &e2);
            P2 *q = malloc(s.n * sizeof(P2)), *h = malloc((2 * s.n + 2) * sizeof(P2));
            for (size_t i = 0; i < s.n; i++) { q[i].a = vdot(vsub(s.p[i], o), e1); q[i].b = vdot(vsub(s.p[i], o), e2); }
            double ex = 1, ey = 0;
            min_rect_dir(h, hull2(q, s.n, h), &ex, &ey);
            rx = vunit(vadd(vmul(e1, ex), vmul(e2, ey)));
            free(q); free(h);
        }
        PNT3D ry = vcross(a, rx);
        double *u = malloc(s.n * sizeof(double)), *v = malloc(s.n * sizeof(double));
        double umin = INFINITY, umax = -INFINITY, vmin = INFINITY, vmax = -INFINITY;
        for (size_t i = 0; i < s.n; i++) {
            PNT3D q = vsub(s.p[i], o);
            u[i] = vdot(q, rx); v[i] = vdot(q, ry);
            umin = fmin(umin, u[i]); umax = fmax(umax, u[i]); vmin = fmin(vmin, v[i]); vmax = fmax(vmax, v[i]);
        }
        double W = umax - umin, H = vmax - vmin, web = 0, fl = 0;
        if (secType != 3) {
            double vm = 0.5 * (vmin + vmax), lo = INFINITY, hi = -INFINITY, fmin_v = INFINITY;
            for (size_t i = 0; i < s.n; i++) {
                if (fabs(v[i] - vm) < 0.25 * H) { lo = fmin(lo, u[i]); hi = fmax(hi, u[i]); }
                if (v[i] > vm && (u[i] < umin + 0.2 * W || u[i] > umax - 0.2 * W)) fmin_v = fmin(fmin_v, v[i]);
            }
            if (hi > lo && hi - lo < 0.8 * W) web = hi - lo;
            if (isfinite(fmin_v) && vmax - fmin_v < 0.45 * H) fl = vmax - fmin_v;
        }
        free(u); free(v);
        /* axial extent: the points inside the section, in a gap-free run around the picks */
        double *t = malloc((cw.n ? cw.n : 1) * sizeof(double)), tmin, tmax;
        size_t k = 0;
        for (size_t i = 0; i < cw.n; i++) {
            if (!cw_passes(i)) continue;
            PNT3D q = vsub(cw_pt(i), o);
            double uu = vdot(q, rx), vv = vdot(q, ry);
            if (uu >= umin - cell && uu <= umax + cell && vv >= vmin - cell && vv <= vmax + cell) t[k++] = vdot(q, a);
        }
        if (W > 0 && H > 0 && k) {
            extent_from(t, k, 0.5 * (t0 + t1), 0.25 * R0, &tmin, &tmax);
            PNT3D base = secType == 3 ? vadd(o, vadd(vmul(rx, umin), vmul(ry, vmin)))
                                      : vadd(o, vadd(vmul(rx, 0.5 * (umin + umax)), vmul(ry, 0.5 * (vmin + vmax))));
            *pStart = vadd(base, vmul(a, tmin)); *pEnd = vadd(base, vmul(a, tmax)); *pRefX = rx;
            *width = W; *height = H; *flangeThickness = fl; *webThickness = web;
            int nc = catalog ? u16_len(catalog) : 0;
            if (nc > 255) nc = 255;
            if (nc) memcpy(cw.lastSteelCatalog, catalog, nc * 2);
            cw.lastSteelCatalog[nc] = 0;
            cw.lastSteelSecType = secType; cw.lastSteelHeight = H; cw.lastSteelValid = 1;
            res = CW_OK;
        }
        free(t);
    }
    free(s.p);
    cw_unlock();
    return res;
}

/* ---- flanges ----
   Axis along axisEstimate, centred by a circle fit of the nearby points (hub and flange are
   concentric); the hub is the band at the seed's radius (refit), its axial extent the connected
   run around the seed; the flange is the points beyond 1.2 hub radii: outer radius and thickness. */
CW_EXPORT int32_t CwApi_GrowFlangeA(const PNT3D *seeds, int32_t nseed, PNT3D *axisEstimate, double rmsError,
                                    PNT3D *pStart, PNT3D *pEnd, double *pRadius, double *pFlangeRadius, double *pFlangeHeight)
{
    PNT3D a = vunit(*axisEstimate);
    if (!seeds || nseed < 1 || vlen(a) == 0) return CW_FAIL;
    cw_lock();
    double R0 = 0.5 * cw_length_scale();
    PSet nb = gather_sphere(seeds[0], R0);
    PNT3D ap; double r, e;
    int res = CW_SILENT_FAIL;
    if (nb.n >= 20 && circle_along(nb.p, nb.n, seeds[0], a, &ap, &r, &e) == CW_OK) {
        r = radial(seeds[0], ap, a, NULL);
        double thr = tol_from_rms(rmsError, 0.05 * r);
        PSet hub = { 0 };
        for (size_t i = 0; i < nb.n; i++) if (fabs(radial(nb.p[i], ap, a, NULL) - r) <= fmax(thr, 0.05 * r)) ps_add(&hub, nb.p[i]);
        if (hub.n >= 10 && circle_along(hub.p, hub.n, ap, a, &ap, &r, &e) == CW_OK && r > 0) {
            double *t = malloc(nb.n * sizeof(double)), t0, hmin, hmax, fmin_t = INFINITY, fmax_t = -INFINITY, fr = 0;
            size_t nh = 0, nf = 0;
            radial(seeds[0], ap, a, &t0);
            for (size_t i = 0; i < nb.n; i++) {
                double tt, rr = radial(nb.p[i], ap, a, &tt);
                if (fabs(rr - r) <= fmax(thr, 2 * e)) t[nh++] = tt;
                else if (rr > 1.2 * r && rr < 3 * r) { fmin_t = fmin(fmin_t, tt); fmax_t = fmax(fmax_t, tt); fr = fmax(fr, rr); nf++; }
            }
            if (nh >= 10 && nf >= 5) {
                extent_from(t, nh, t0, fmax(0.5 * r, 0.05 * R0), &hmin, &hmax);
                *pStart = vadd(ap, vmul(a, hmin)); *pEnd = vadd(ap, vmul(a, hmax));
                *pRadius = r; *pFlangeRadius = fr; *pFlangeHeight = fmax_t - fmin_t;
                res = CW_OK;
            }
            free(t);
        }
        free(hub.p);
    }
    free(nb.p);
    cw_unlock();
    return res;
}
