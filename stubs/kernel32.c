// 替身：Mono 下代替 Windows kernel32 的 GetPrivateProfileString 和 WritePrivateProfileString，ini 文件为 UTF-8
#include <ctype.h>
#include <iconv.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <uchar.h>

// 编码转换，返回写入的字节数
static size_t conv(const char *to, const char *from, char *in, size_t n, char *out, size_t m)
{
    iconv_t cd = iconv_open(to, from);
    size_t left = m;
    iconv(cd, &in, &n, &out, &left);
    iconv_close(cd);
    return m - left;
}

// UTF-16 转 UTF-8，空指针仍为空指针
static char *u8(const char16_t *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *r = malloc(n * 3 + 1);
    r[conv("UTF-8", "UTF-16LE", (char *)s, n * 2, r, n * 3)] = 0;
    return r;
}

static char *load(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return calloc(1, 1);
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    rewind(f);
    char *r = calloc(n + 1, 1);
    fread(r, 1, n, f);
    fclose(f);
    return r;
}

static void trim(const char **a, const char **b)
{
    while (*a < *b && isspace((unsigned char)**a)) ++*a;
    while (*b > *a && isspace((unsigned char)(*b)[-1])) --*b;
}

// 行的类型：1 为 [a..b]，2 为 a..b=v..ve，0 为其他；e 为下一行
static int kind(const char *l, const char **e, const char **a, const char **b, const char **v, const char **ve)
{
    *e = l + strcspn(l, "\n");
    *e += **e == '\n';
    const char *le = *e, *q;
    trim(&l, &le);
    q = memchr(l, '=', le - l);
    int n = l < le && *l == '[' && le[-1] == ']' ? 1 : q ? 2 : 0;
    *a = l + (n == 1);
    *b = n == 1 ? le - 1 : q ? q : l;
    *v = *b + 1;
    *ve = le;
    trim(a, b);
    trim(v, ve);
    return n;
}

// 名称比较，不区分大小写
static int same(const char *a, const char *b, const char *s)
{
    return s && strlen(s) == (size_t)(b - a) && !strncasecmp(a, s, b - a);
}

int GetPrivateProfileString(const char16_t *S, const char16_t *K, const char16_t *D, char16_t *buf, int size, const char16_t *P)
{
    char *s = u8(S), *k = u8(K), *d = u8(D), *p = u8(P), *t = load(p);
    const char *l, *e, *a, *b, *v = d ? d : "", *ve = v + strlen(v), *x, *xe;
    int in = 0;
    for (l = t; *l; l = e)
    {
        int n = kind(l, &e, &a, &b, &x, &xe);
        if (n == 1) in = same(a, b, s);
        if (n == 2 && in && same(a, b, k))
        {
            v = x;
            ve = xe;
            break;
        }
    }
    int r = conv("UTF-16LE", "UTF-8", (char *)v, ve - v, (char *)buf, size * 2 - 2) / 2;
    buf[r] = 0;
    free(s); free(k); free(d); free(p); free(t);
    return r;
}

long WritePrivateProfileString(const char16_t *S, const char16_t *K, const char16_t *V, const char16_t *P)
{
    char *s = u8(S), *k = u8(K), *val = u8(V), *p = u8(P), *t = load(p);
    char *o = malloc(strlen(t) + strlen(s) + (k ? strlen(k) : 0) + (val ? strlen(val) : 0) + 8), *q = o;
    const char *l, *e, *a, *b, *v, *ve;
    int in = 0, seen = 0, done = !k || !val;   // done：无需再写入 键=值
    for (l = t; *l; l = e)
    {
        int n = kind(l, &e, &a, &b, &v, &ve);
        if (n == 1)
        {
            if (in && !done) q += sprintf(q, "%s=%s\n", k, val), done = 1;   // 加在节末尾
            in = same(a, b, s);
            seen |= in;
        }
        if (in && (!k || (n == 2 && same(a, b, k))))
        {
            if (!done) q += sprintf(q, "%s=%s\n", k, val), done = 1;   // 替换该键
            continue;   // 删除的节或键不再写出
        }
        memcpy(q, l, e - l);
        q += e - l;
    }
    if (!done)
    {
        if (q > o && q[-1] != '\n') *q++ = '\n';
        if (!seen) q += sprintf(q, "[%s]\n", s);
        q += sprintf(q, "%s=%s\n", k, val);
    }
    FILE *f = fopen(p, "wb");
    if (f)
    {
        fwrite(o, 1, q - o, f);
        fclose(f);
    }
    free(s); free(k); free(val); free(p); free(t); free(o);
    return f != NULL;
}
