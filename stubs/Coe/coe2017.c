/*
 * Stand-in for the native COE file library Coe2017.DLL (built here as libCoe2017.so).
 *
 * It is not the real library: it implements only the entry points that
 * SelviZa.Coexchange.CoeUtils declares and the code calls (SelviZa, Garrolor.Coe),
 * with a file format of its own that its writer and reader share.
 *
 * Model: an object has a type name and an ordered list of parameters (duplicate names
 * allowed); a parameter has a name, a type code (the COE_* values of CoeUtils) and a value,
 * which may be a nested object. Ownership: CoeoCreateNamed returns an object with one
 * reference; CoepCreateFromCoecObject takes over the object, CoeoAdd*Param take over the
 * parameter; getters return borrowed pointers that live as long as their owner. Every entry
 * point accepts NULL (and handles of the wrong kind) and then fails with COE_FAILURE / NULL.
 *
 * File layout (host byte order): "COESTUB1", then one record per top-level object, in the
 * order written; the 0-based record index is the object position.
 *   object = str typeName, u32 paramCount, param*
 *   param  = str name, i32 type, value
 *   value  = scalar (bool as i32, long/ulong as 32 bits) | str | u8 present [object]
 *          | u32 count, count elements
 *   str    = u32 length (0xFFFFFFFF for NULL), bytes
 *
 * CoeInit is the library's licence check: this stand-in refuses every key and reads none of
 * the key data.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define COE_SUCCESS 1
#define COE_FAILURE 0

enum {
    COE_BOOL = 1, COE_CHAR, COE_UCHAR, COE_SHORT, COE_USHORT, COE_INT, COE_UINT, COE_LONG,
    COE_ULONG, COE_FLOAT, COE_DOUBLE, COE_STRING, COE_OBJECT, COE_BOOL_ARRAY, COE_CHAR_ARRAY,
    COE_UCHAR_ARRAY, COE_SHORT_ARRAY, COE_USHORT_ARRAY, COE_INT_ARRAY, COE_UINT_ARRAY,
    COE_LONG_ARRAY, COE_ULONG_ARRAY, COE_FLOAT_ARRAY, COE_DOUBLE_ARRAY
};

#define EXPORT __attribute__((visibility("default")))

#define MAGIC_OBJ 0x4F424A31u
#define MAGIC_PAR 0x50415231u
#define MAGIC_RDR 0x52445231u
#define MAGIC_WRT 0x57525431u
#define FILE_TAG "COESTUB1"
#define NO_STR 0xFFFFFFFFu
#define MAX_DEPTH 64

typedef struct Obj Obj;

typedef struct Param {
    uint32_t magic;
    int owned;           /* already added to an object */
    char *name;
    int32_t type;
    union { int32_t i; uint32_t u; int16_t s; uint16_t us; char c; uint8_t uc; float f; double d; } v;
    char *str;           /* COE_STRING */
    Obj *obj;            /* COE_OBJECT */
    void *arr;           /* arrays */
    uint32_t count;
} Param;

struct Obj {
    uint32_t magic;
    int refs;
    char *name;
    Param **params;
    uint32_t count, cap;
};

typedef struct Writer {
    uint32_t magic;
    FILE *f;
    uint32_t count;
    int failed;
} Writer;

typedef struct Reader {
    uint32_t magic;
    uint8_t *buf;
    size_t size;
    uint32_t count;
    size_t *offsets;     /* start of each top-level object */
    char **names;        /* its type name */
} Reader;

static Obj *as_obj(void *p) { return (p && ((Obj *)p)->magic == MAGIC_OBJ) ? (Obj *)p : NULL; }
static Param *as_par(void *p) { return (p && ((Param *)p)->magic == MAGIC_PAR) ? (Param *)p : NULL; }
static Reader *as_rdr(void *p) { return (p && ((Reader *)p)->magic == MAGIC_RDR) ? (Reader *)p : NULL; }
static Writer *as_wrt(void *p) { return (p && ((Writer *)p)->magic == MAGIC_WRT) ? (Writer *)p : NULL; }

static char *dup_str(const char *s)
{
    if (!s) return NULL;
    size_t n = strlen(s) + 1;
    char *r = malloc(n);
    if (r) memcpy(r, s, n);
    return r;
}

static int streq(const char *a, const char *b) { return a && b && strcmp(a, b) == 0; }

/* Element size of an array type, 0 for other types. */
static size_t elem_size(int32_t type)
{
    switch (type) {
    case COE_CHAR_ARRAY: case COE_UCHAR_ARRAY: return 1;
    case COE_SHORT_ARRAY: case COE_USHORT_ARRAY: return 2;
    case COE_INT_ARRAY: case COE_UINT_ARRAY: case COE_LONG_ARRAY: case COE_ULONG_ARRAY:
    case COE_FLOAT_ARRAY: return 4;
    case COE_DOUBLE_ARRAY: return 8;
    default: return 0;
    }
}

/* Byte size of a scalar value in the file, 0 for other types. */
static size_t scalar_size(int32_t type)
{
    switch (type) {
    case COE_CHAR: case COE_UCHAR: return 1;
    case COE_SHORT: case COE_USHORT: return 2;
    case COE_BOOL: case COE_INT: case COE_UINT: case COE_LONG: case COE_ULONG: case COE_FLOAT: return 4;
    case COE_DOUBLE: return 8;
    default: return 0;
    }
}

/* ---------------------------------------------------------------- objects and params */

static void obj_free(Obj *o);

static void par_free(Param *p)
{
    if (!p) return;
    p->magic = 0;
    free(p->name);
    free(p->str);
    free(p->arr);
    if (p->obj) obj_free(p->obj);
    free(p);
}

static void obj_free(Obj *o)
{
    if (!o) return;
    o->magic = 0;
    for (uint32_t i = 0; i < o->count; i++)
        par_free(o->params[i]);
    free(o->params);
    free(o->name);
    free(o);
}

static Obj *obj_new(const char *name)
{
    Obj *o = calloc(1, sizeof(Obj));
    if (!o) return NULL;
    o->magic = MAGIC_OBJ;
    o->refs = 1;
    o->name = dup_str(name);
    return o;
}

static Param *par_new(const char *name, int32_t type)
{
    Param *p = calloc(1, sizeof(Param));
    if (!p) return NULL;
    p->magic = MAGIC_PAR;
    p->name = dup_str(name);
    p->type = type;
    return p;
}

static int obj_append(Obj *o, Param *p)
{
    if (o->count == o->cap) {
        uint32_t cap = o->cap ? o->cap * 2 : 8;
        Param **np = realloc(o->params, cap * sizeof(Param *));
        if (!np) return COE_FAILURE;
        o->params = np;
        o->cap = cap;
    }
    o->params[o->count++] = p;
    p->owned = 1;
    return COE_SUCCESS;
}

static Param *par_array(const char *name, int32_t type, const void *val, uint32_t size)
{
    if (!val && size) return NULL;
    Param *p = par_new(name, type);
    if (!p) return NULL;
    size_t bytes = (size_t)size * elem_size(type);
    if (bytes) {
        p->arr = malloc(bytes);
        if (!p->arr) { par_free(p); return NULL; }
        memcpy(p->arr, val, bytes);
    }
    p->count = size;
    return p;
}

EXPORT void *CoeoCreateNamed(const char *name) { return obj_new(name); }

EXPORT int32_t CoeoUnRef(void **ppObject)
{
    if (!ppObject) return COE_FAILURE;
    Obj *o = as_obj(*ppObject);
    if (!o) return COE_FAILURE;
    if (--o->refs <= 0) obj_free(o);
    *ppObject = NULL;
    return COE_SUCCESS;
}

EXPORT const char *CoeoGetName(void *pObject)
{
    Obj *o = as_obj(pObject);
    return o ? o->name : NULL;
}

EXPORT int32_t CoeoAddParam(void *pObject, void *pParam)
{
    Obj *o = as_obj(pObject);
    Param *p = as_par(pParam);
    if (!o || !p || p->owned) return COE_FAILURE;
    return obj_append(o, p);
}

EXPORT int32_t CoeoAddOrReplaceParam(void *pObject, void *pParam)
{
    Obj *o = as_obj(pObject);
    Param *p = as_par(pParam);
    if (!o || !p || p->owned) return COE_FAILURE;
    for (uint32_t i = 0; i < o->count; i++) {
        if (streq(o->params[i]->name, p->name)) {
            par_free(o->params[i]);
            o->params[i] = p;
            p->owned = 1;
            return COE_SUCCESS;
        }
    }
    return obj_append(o, p);
}

EXPORT int32_t CoeoGetParamCount(void *pObject, uint32_t *pCount)
{
    Obj *o = as_obj(pObject);
    if (pCount) *pCount = o ? o->count : 0;
    return (o && pCount) ? COE_SUCCESS : COE_FAILURE;
}

EXPORT void *CoeoGetParam(void *pObject, uint32_t pos)
{
    Obj *o = as_obj(pObject);
    return (o && pos < o->count) ? o->params[pos] : NULL;
}

EXPORT void *CoeoGetNamedParam(void *pObject, const char *name, uint32_t pos)
{
    Obj *o = as_obj(pObject);
    if (!o || !name) return NULL;
    for (uint32_t i = 0; i < o->count; i++)
        if (streq(o->params[i]->name, name) && pos-- == 0)
            return o->params[i];
    return NULL;
}

/* ---------------------------------------------------------------- param creation */

#define CREATE_SCALAR(fn, ctype, code, field, expr)          \
    EXPORT void *fn(const char *name, ctype val)             \
    {                                                        \
        Param *p = par_new(name, code);                      \
        if (p) p->v.field = (expr);                          \
        return p;                                            \
    }

CREATE_SCALAR(CoepCreateFromBool, int32_t, COE_BOOL, i, val != 0)
CREATE_SCALAR(CoepCreateFromChar, char, COE_CHAR, c, val)
CREATE_SCALAR(CoepCreateFromUchar, uint8_t, COE_UCHAR, uc, val)
CREATE_SCALAR(CoepCreateFromShort, int16_t, COE_SHORT, s, val)
CREATE_SCALAR(CoepCreateFromUshort, uint16_t, COE_USHORT, us, val)
CREATE_SCALAR(CoepCreateFromInt, int32_t, COE_INT, i, val)
CREATE_SCALAR(CoepCreateFromUint, uint32_t, COE_UINT, u, val)
CREATE_SCALAR(CoepCreateFromLong, int32_t, COE_LONG, i, val)
CREATE_SCALAR(CoepCreateFromUlong, uint32_t, COE_ULONG, u, val)
CREATE_SCALAR(CoepCreateFromFloat, float, COE_FLOAT, f, val)
CREATE_SCALAR(CoepCreateFromDouble, double, COE_DOUBLE, d, val)

/* Takes over the caller's reference to pVal. */
EXPORT void *CoepCreateFromCoecObject(const char *name, void *pVal)
{
    Obj *o = as_obj(pVal);
    if (pVal && !o) return NULL;
    Param *p = par_new(name, COE_OBJECT);
    if (p) p->obj = o;
    return p;
}

EXPORT void *CoepCreateFromString(const char *name, const char *p_val)
{
    Param *p = par_new(name, COE_STRING);
    if (p) p->str = dup_str(p_val);
    return p;
}

EXPORT void *CoepCreateFromUcharArray(const char *name, const uint8_t *pVal, uint32_t size)
{ return par_array(name, COE_UCHAR_ARRAY, pVal, size); }
EXPORT void *CoepCreateFromIntArray(const char *name, const int32_t *pVal, uint32_t size)
{ return par_array(name, COE_INT_ARRAY, pVal, size); }
EXPORT void *CoepCreateFromUintArray(const char *name, const uint32_t *pVal, uint32_t size)
{ return par_array(name, COE_UINT_ARRAY, pVal, size); }
EXPORT void *CoepCreateFromFloatArray(const char *name, const float *pVal, uint32_t size)
{ return par_array(name, COE_FLOAT_ARRAY, pVal, size); }
EXPORT void *CoepCreateFromDoubleArray(const char *name, const double *pVal, uint32_t size)
{ return par_array(name, COE_DOUBLE_ARRAY, pVal, size); }

/* ---------------------------------------------------------------- param getters */

EXPORT const char *CoepGetName(void *pParam)
{
    Param *p = as_par(pParam);
    return p ? p->name : NULL;
}

EXPORT int32_t CoepGetType(void *pParam, int32_t *pType)
{
    Param *p = as_par(pParam);
    if (pType) *pType = p ? p->type : 0;
    return (p && pType) ? COE_SUCCESS : COE_FAILURE;
}

/* A missing or wrong-typed param writes 0 and fails. */
#define GET_SCALAR(fn, ctype, code, field)                   \
    EXPORT int32_t fn(void *pParam, ctype *pVal)             \
    {                                                        \
        Param *p = as_par(pParam);                           \
        int ok = p && p->type == code && pVal;               \
        if (pVal) *pVal = ok ? (ctype)p->v.field : 0;        \
        return ok ? COE_SUCCESS : COE_FAILURE;               \
    }

GET_SCALAR(CoepGetBool, int32_t, COE_BOOL, i)
GET_SCALAR(CoepGetChar, char, COE_CHAR, c)
GET_SCALAR(CoepGetUchar, uint8_t, COE_UCHAR, uc)
GET_SCALAR(CoepGetShort, int16_t, COE_SHORT, s)
GET_SCALAR(CoepGetUshort, uint16_t, COE_USHORT, us)
GET_SCALAR(CoepGetInt, int32_t, COE_INT, i)
GET_SCALAR(CoepGetUint, uint32_t, COE_UINT, u)
GET_SCALAR(CoepGetLong, int32_t, COE_LONG, i)
GET_SCALAR(CoepGetUlong, uint32_t, COE_ULONG, u)
GET_SCALAR(CoepGetFloat, float, COE_FLOAT, f)
GET_SCALAR(CoepGetDouble, double, COE_DOUBLE, d)

EXPORT int32_t CoepGetString(void *pParam, const char **ppVal)
{
    Param *p = as_par(pParam);
    int ok = p && p->type == COE_STRING && ppVal;
    if (ppVal) *ppVal = ok ? p->str : NULL;
    return ok ? COE_SUCCESS : COE_FAILURE;
}

EXPORT int32_t CoepGetCoecObject(void *pParam, void **pVal)
{
    Param *p = as_par(pParam);
    int ok = p && p->type == COE_OBJECT && p->obj && pVal;
    if (pVal) *pVal = ok ? p->obj : NULL;
    return ok ? COE_SUCCESS : COE_FAILURE;
}

#define GET_ARRAY(fn, code)                                          \
    EXPORT int32_t fn(void *pParam, void **pVal, uint32_t *pSize)    \
    {                                                                \
        Param *p = as_par(pParam);                                   \
        int ok = p && p->type == code && pVal && pSize;              \
        if (pVal) *pVal = ok ? p->arr : NULL;                        \
        if (pSize) *pSize = ok ? p->count : 0;                       \
        return ok ? COE_SUCCESS : COE_FAILURE;                       \
    }

GET_ARRAY(CoepGetCharArray, COE_CHAR_ARRAY)
GET_ARRAY(CoepGetUcharArray, COE_UCHAR_ARRAY)
GET_ARRAY(CoepGetShortArray, COE_SHORT_ARRAY)
GET_ARRAY(CoepGetUshortArray, COE_USHORT_ARRAY)
GET_ARRAY(CoepGetIntArray, COE_INT_ARRAY)
GET_ARRAY(CoepGetUintArray, COE_UINT_ARRAY)
GET_ARRAY(CoepGetLongArray, COE_LONG_ARRAY)
GET_ARRAY(CoepGetUlongArray, COE_ULONG_ARRAY)
GET_ARRAY(CoepGetFloatArray, COE_FLOAT_ARRAY)
GET_ARRAY(CoepGetDoubleArray, COE_DOUBLE_ARRAY)

/* ---------------------------------------------------------------- licence */

/* Refuses every key; the key data is not read. */
EXPORT int32_t CoeInit(const char *lic_name, const char *lic_ver, const uint32_t *data)
{
    (void)lic_name; (void)lic_ver; (void)data;
    return COE_FAILURE;
}

/* ---------------------------------------------------------------- file names */

/* UTF-16 file name (CharSet.Unicode) to UTF-8. */
static char *utf16_to_utf8(const uint16_t *w)
{
    if (!w) return NULL;
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *o = s;
    if (!s) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = (char)(0xC0 | c >> 6); *o++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) {
            *o++ = (char)(0xE0 | c >> 12); *o++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *o++ = (char)(0x80 | (c & 0x3F));
        } else {
            *o++ = (char)(0xF0 | c >> 18); *o++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *o++ = (char)(0x80 | ((c >> 6) & 0x3F)); *o++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *o = 0;
    return s;
}

static FILE *open_w(const uint16_t *filename, const char *mode)
{
    char *path = utf16_to_utf8(filename);
    FILE *f = path ? fopen(path, mode) : NULL;
    free(path);
    return f;
}

/* ---------------------------------------------------------------- writer */

static int put(FILE *f, const void *p, size_t n) { return n == 0 || fwrite(p, 1, n, f) == n; }

static int put_u32(FILE *f, uint32_t v) { return put(f, &v, 4); }

static int put_str(FILE *f, const char *s)
{
    if (!s) return put_u32(f, NO_STR);
    uint32_t n = (uint32_t)strlen(s);
    return put_u32(f, n) && put(f, s, n);
}

static int put_obj(FILE *f, const Obj *o, int depth);

static int put_par(FILE *f, const Param *p, int depth)
{
    if (!put_str(f, p->name) || !put(f, &p->type, 4)) return 0;
    size_t sz = scalar_size(p->type);
    if (sz) return put(f, &p->v, sz);
    if (p->type == COE_STRING) return put_str(f, p->str);
    if (p->type == COE_OBJECT) {
        uint8_t present = p->obj != NULL;
        return put(f, &present, 1) && (!present || put_obj(f, p->obj, depth + 1));
    }
    return put_u32(f, p->count) && put(f, p->arr, (size_t)p->count * elem_size(p->type));
}

static int put_obj(FILE *f, const Obj *o, int depth)
{
    if (depth > MAX_DEPTH) return 0;
    if (!put_str(f, o->name) || !put_u32(f, o->count)) return 0;
    for (uint32_t i = 0; i < o->count; i++)
        if (!put_par(f, o->params[i], depth)) return 0;
    return 1;
}

EXPORT void *CoewOpenW(const uint16_t *filename)
{
    FILE *f = open_w(filename, "wb");
    if (!f) return NULL;
    Writer *w = calloc(1, sizeof(Writer));
    if (!w || !put(f, FILE_TAG, 8)) { fclose(f); free(w); return NULL; }
    w->magic = MAGIC_WRT;
    w->f = f;
    return w;
}

/* Gives the position the next written object gets. */
EXPORT int32_t CoewNextObjectPosition(void *pWrt, uint32_t *pCount)
{
    Writer *w = as_wrt(pWrt);
    if (pCount) *pCount = w ? w->count : 0;
    return (w && pCount) ? COE_SUCCESS : COE_FAILURE;
}

/* Serialises the object at once; the caller keeps its reference. */
EXPORT int32_t CoewWriteObject(void *pWrt, void *pObject)
{
    Writer *w = as_wrt(pWrt);
    Obj *o = as_obj(pObject);
    if (!w || !o || w->failed) return COE_FAILURE;
    if (!put_obj(w->f, o, 0)) {
        /* a partly written record would spoil every later one */
        w->failed = 1;
        return COE_FAILURE;
    }
    w->count++;
    return COE_SUCCESS;
}

EXPORT int32_t CoewClose(void **ppWrt)
{
    if (!ppWrt) return COE_FAILURE;
    Writer *w = as_wrt(*ppWrt);
    if (!w) return COE_FAILURE;
    int ok = fclose(w->f) == 0 && !w->failed;
    w->magic = 0;
    free(w);
    *ppWrt = NULL;
    return ok ? COE_SUCCESS : COE_FAILURE;
}

/* ---------------------------------------------------------------- reader */

typedef struct Cursor { const uint8_t *buf; size_t size, pos; } Cursor;

static int get(Cursor *c, void *dst, size_t n)
{
    if (n > c->size - c->pos) return 0;
    if (dst) memcpy(dst, c->buf + c->pos, n);
    c->pos += n;
    return 1;
}

static int get_u32(Cursor *c, uint32_t *v) { return get(c, v, 4); }

/* Reads a string; *out is NULL for a NULL string. */
static int get_str(Cursor *c, char **out)
{
    uint32_t n;
    *out = NULL;
    if (!get_u32(c, &n)) return 0;
    if (n == NO_STR) return 1;
    if (n > c->size - c->pos) return 0;
    char *s = malloc((size_t)n + 1);
    if (!s) return 0;
    memcpy(s, c->buf + c->pos, n);
    s[n] = 0;
    c->pos += n;
    *out = s;
    return 1;
}

static Obj *get_obj(Cursor *c, int depth);

static Param *get_par(Cursor *c, int depth)
{
    char *name;
    int32_t type;
    if (!get_str(c, &name)) return NULL;
    if (!get(c, &type, 4) || type < COE_BOOL || type > COE_DOUBLE_ARRAY || type == COE_BOOL_ARRAY) {
        free(name);
        return NULL;
    }
    Param *p = par_new(NULL, type);
    if (!p) { free(name); return NULL; }
    p->name = name;
    size_t sz = scalar_size(type);
    int ok;
    if (sz) ok = get(c, &p->v, sz);
    else if (type == COE_STRING) ok = get_str(c, &p->str);
    else if (type == COE_OBJECT) {
        uint8_t present;
        ok = get(c, &present, 1);
        if (ok && present) ok = (p->obj = get_obj(c, depth + 1)) != NULL;
    } else {
        ok = get_u32(c, &p->count);
        size_t bytes = (size_t)p->count * elem_size(type);
        if (ok && bytes) {
            ok = bytes <= c->size - c->pos && (p->arr = malloc(bytes)) != NULL && get(c, p->arr, bytes);
        }
    }
    if (!ok) { par_free(p); return NULL; }
    return p;
}

static Obj *get_obj(Cursor *c, int depth)
{
    char *name;
    uint32_t n;
    if (depth > MAX_DEPTH || !get_str(c, &name)) return NULL;
    Obj *o = obj_new(NULL);
    if (!o) { free(name); return NULL; }
    o->name = name;
    if (!get_u32(c, &n)) { obj_free(o); return NULL; }
    for (uint32_t i = 0; i < n; i++) {
        Param *p = get_par(c, depth);
        if (!p || !obj_append(o, p)) { par_free(p); obj_free(o); return NULL; }
    }
    return o;
}

static void rdr_free(Reader *r)
{
    for (uint32_t i = 0; i < r->count; i++)
        free(r->names[i]);
    free(r->names);
    free(r->offsets);
    free(r->buf);
    r->magic = 0;
    free(r);
}

/* Loads the file and indexes its objects; a torn last record is left out. */
EXPORT void *CoerOpenW(const uint16_t *filename)
{
    FILE *f = open_w(filename, "rb");
    if (!f) return NULL;
    Reader *r = calloc(1, sizeof(Reader));
    size_t cap = 1 << 16;
    uint8_t *buf = r ? malloc(cap) : NULL;
    size_t n = 0, got;
    while (buf && (got = fread(buf + n, 1, cap - n, f)) > 0) {
        n += got;
        if (n == cap) {
            uint8_t *nb = realloc(buf, cap * 2);
            if (!nb) { free(buf); buf = NULL; break; }
            buf = nb;
            cap *= 2;
        }
    }
    fclose(f);
    if (!buf || n < 8 || memcmp(buf, FILE_TAG, 8) != 0) {
        free(buf);
        free(r);
        return NULL;
    }
    r->magic = MAGIC_RDR;
    r->buf = buf;
    r->size = n;
    Cursor c = { buf, n, 8 };
    uint32_t capObj = 0;
    while (c.pos < c.size) {
        size_t start = c.pos;
        Obj *o = get_obj(&c, 0);
        if (!o) break;
        if (r->count == capObj) {
            capObj = capObj ? capObj * 2 : 16;
            size_t *no = realloc(r->offsets, capObj * sizeof(size_t));
            char **nn = no ? realloc(r->names, capObj * sizeof(char *)) : NULL;
            if (no) r->offsets = no;
            if (nn) r->names = nn;
            if (!no || !nn) { obj_free(o); break; }
        }
        r->offsets[r->count] = start;
        r->names[r->count] = o->name;
        o->name = NULL;
        r->count++;
        obj_free(o);
    }
    return r;
}

EXPORT int32_t CoerClose(void **ppRdr)
{
    if (!ppRdr) return COE_FAILURE;
    Reader *r = as_rdr(*ppRdr);
    if (!r) return COE_FAILURE;
    rdr_free(r);
    *ppRdr = NULL;
    return COE_SUCCESS;
}

EXPORT int32_t CoerGetObjectCount(void *pRdr, uint32_t *pCount)
{
    Reader *r = as_rdr(pRdr);
    if (pCount) *pCount = r ? r->count : 0;
    return (r && pCount) ? COE_SUCCESS : COE_FAILURE;
}

/* Returns a new object (one reference, the caller's) read from position pos. */
EXPORT void *CoerReadObject(void *pRdr, uint32_t pos)
{
    Reader *r = as_rdr(pRdr);
    if (!r || pos >= r->count) return NULL;
    Cursor c = { r->buf, r->size, r->offsets[pos] };
    return get_obj(&c, 0);
}

EXPORT int32_t CoerGetNamedObjectCount(void *pRdr, const char *name, uint32_t *pCount)
{
    Reader *r = as_rdr(pRdr);
    uint32_t n = 0;
    if (r && name)
        for (uint32_t i = 0; i < r->count; i++)
            n += streq(r->names[i], name);
    if (pCount) *pCount = n;
    return (r && name && pCount) ? COE_SUCCESS : COE_FAILURE;
}

/* Reads the n-th (0-based) top-level object of this type name. */
EXPORT void *CoerReadNamedObject(void *pRdr, const char *name, uint32_t n)
{
    Reader *r = as_rdr(pRdr);
    if (!r || !name) return NULL;
    for (uint32_t i = 0; i < r->count; i++)
        if (streq(r->names[i], name) && n-- == 0)
            return CoerReadObject(r, i);
    return NULL;
}
