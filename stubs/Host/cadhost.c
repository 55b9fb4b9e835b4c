/* Stand-in for the CAD program's native side: the host calls brandui imports (accore.dll, icad.exe) and the
   add-on's own GetVar/SetVar/SetTextStyle entry points, keeping the environment and system variables in memory. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>

#define MAXVARS 2048
#define MAXLEN 1024

typedef struct { char name[MAXLEN]; char value[MAXLEN]; } var_t;

static var_t env[MAXVARS], sysvars[MAXVARS];
static int nenv, nsys;
static int sys_ready;

static var_t *find(var_t *vars, int *n, const char *name, int create)
{
    for (int i = 0; i < *n; i++)
        if (strcasecmp(vars[i].name, name) == 0) return &vars[i];
    if (!create || *n >= MAXVARS) return NULL;
    var_t *v = &vars[(*n)++];
    snprintf(v->name, MAXLEN, "%s", name);
    v->value[0] = 0;
    return v;
}

static void set(var_t *vars, int *n, const char *name, const char *value)
{
    var_t *v = find(vars, n, name, 1);
    if (v) snprintf(v->value, MAXLEN, "%s", value);
}

static void init_sys(void)
{
    if (sys_ready) return;
    sys_ready = 1;
    set(sysvars, &nsys, "LTSCALE", "1");
    set(sysvars, &nsys, "TEXTSIZE", "2.5");
    set(sysvars, &nsys, "TEXTSTYLE", "Standard");
}

/* UTF-16 (as Mono passes LPWStr) to UTF-8 and back, for the characters of the basic plane. */
static void from16(const uint16_t *s, char *out)
{
    char *o = out;
    for (; s && *s && o - out < MAXLEN - 4; s++) {
        uint16_t c = *s;
        if (c < 0x80) *o++ = (char)c;
        else if (c < 0x800) { *o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
}

static void to16(const char *s, uint16_t *out)
{
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        if (*p < 0x80) *out++ = *p++;
        else if ((*p & 0xE0) == 0xC0) { *out++ = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F); p += 2; }
        else { *out++ = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
    }
    *out = 0;
}

static int setenv16(const uint16_t *var, const uint16_t *val)
{
    char n[MAXLEN], v[MAXLEN];
    from16(var, n);
    from16(val, v);
    set(env, &nenv, n, v);
    return 5100; /* RTNORM */
}

static int getenv16(const uint16_t *sym, uint16_t *buf)
{
    char n[MAXLEN];
    from16(sym, n);
    var_t *v = find(env, &nenv, n, 0);
    if (!v) { buf[0] = 0; return -5001; }
    to16(v->value, buf);
    return 5100;
}

int acedSetEnv(const uint16_t *var, const uint16_t *val) { return setenv16(var, val); }
int acedGetEnv(const uint16_t *sym, uint16_t *buf) { return getenv16(sym, buf); }
int sds_setenv(const uint16_t *var, const uint16_t *val) { return setenv16(var, val); }
int sds_getenv(const uint16_t *sym, uint16_t *buf) { return getenv16(sym, buf); }

int acedPrompt(const uint16_t *msg)
{
    char m[MAXLEN];
    from16(msg, m);
    printf("%s", m);
    fflush(stdout);
    return 5100;
}

int GetVar(const char *sym, char *buf)
{
    init_sys();
    var_t *v = find(sysvars, &nsys, sym, 0);
    strcpy(buf, v ? v->value : "");
    return v ? 5100 : -5001;
}

int SetVar(const char *var, double val)
{
    char v[64];
    init_sys();
    snprintf(v, sizeof v, "%.15g", val);
    set(sysvars, &nsys, var, v);
    return 5100;
}

void SetTextStyle(const char *sym, char *val)
{
    init_sys();
    set(sysvars, &nsys, sym, val);
}

/* The host's own view: prints every environment and system variable. */
void cadhost_dump(void)
{
    init_sys();
    for (int i = 0; i < nsys; i++) printf("SYSVAR %s=%s\n", sysvars[i].name, sysvars[i].value);
    for (int i = 0; i < nenv; i++) printf("ENV %s=%s\n", env[i].name, env[i].value);
    fflush(stdout);
}
