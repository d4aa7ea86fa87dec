/*
 * 替身：厂家的计费组件 ParkChargeStandard.dll（ParkChargeCalculator / ParkChargeStandardInfo 通过 DllImport 调用），
 * 在 Mono 下作为 libParkChargeStandard.so 加载。11 个入口与 C# 的声明一致。
 *
 * 收费标准 XML（UCChargingStandard 下载到 CalcFreeXml\ 的文件；init 传文件路径，也可直接传 XML 文本），每个套餐一条规则：
 *   <ChargeStandard>
 *     <Rule SealId="54" FreeMinutes="15" UnitMinutes="30" UnitPrice="2.00" DayCap="20.00" />
 *   </ChargeStandard>
 * 停车分钟数（不足一分钟按一分钟）不超过免费分钟时不收费；否则从入场起每满 24 小时收 min(一天按单位计的费用, DayCap)，
 * 余下的分钟按单位向上取整乘单价，再以 DayCap 封顶（DayCap 为 0 表示不封顶）。
 * 计费 JSON：{"sealId":54,"inTime":"2024-01-01 08:00:00","outTime":"2024-01-01 10:10:00"}
 * 结果 JSON：{"errorCode":"0","sealId":54,"stayMinutes":130,"freeMinutes":15,"fee":"10.00"}；
 * errorCode 101 实例未初始化，102 没有该套餐的规则，103 时间不对。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAX_INSTANCES 64
#define MAX_RULES 64

typedef struct { int seal_id, free_minutes, unit_minutes; long unit_price, day_cap; } rule_t; /* 金额以分计 */

typedef struct { int used, count; rule_t rules[MAX_RULES]; char *modification; } instance_t;

static instance_t g_instances[MAX_INSTANCES];
static int g_used_type;

static char *dup_out(const char *text, int *len)
{
    char *p = (char *)malloc(strlen(text) + 1);
    strcpy(p, text);
    *len = (int)strlen(text);
    return p;
}

/* 读文件；path 不是文件时把它当作 XML 文本 */
static char *load_xml(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
    {
        if (!path || !strchr(path, '<')) return NULL;
        char *copy = (char *)malloc(strlen(path) + 1);
        return strcpy(copy, path);
    }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = (char *)malloc(size + 1);
    size_t n = fread(text, 1, size, f);
    text[n] = 0;
    fclose(f);
    return text;
}

/* 在 [tag, end) 里取属性 name="..." 的值 */
static const char *attr(const char *tag, const char *end, const char *name, char *value, size_t size)
{
    size_t n = strlen(name);
    for (const char *p = tag; p && p < end; p++)
    {
        p = strstr(p, name);
        if (!p || p >= end) break;
        if ((p == tag || p[-1] == ' ' || p[-1] == '\t' || p[-1] == '\n' || p[-1] == '\r') && p[n] == '=' && (p[n + 1] == '"' || p[n + 1] == '\''))
        {
            const char *s = p + n + 2, *e = strchr(s, p[n + 1]);
            if (!e || e > end || (size_t)(e - s) >= size) return NULL;
            memcpy(value, s, e - s);
            value[e - s] = 0;
            return value;
        }
    }
    return NULL;
}

static long money(const char *text)
{
    return text ? (long)(strtod(text, NULL) * 100 + 0.5) : 0;
}

/* 解析全部 <Rule .../>，返回条数 */
static int parse_rules(const char *xml, rule_t *rules)
{
    int count = 0;
    char v[64];
    for (const char *p = strstr(xml, "<Rule"); p && count < MAX_RULES; p = strstr(p + 5, "<Rule"))
    {
        const char *end = strchr(p, '>');
        if (!end) break;
        rule_t r;
        if (!attr(p, end, "SealId", v, sizeof v)) continue;
        r.seal_id = atoi(v);
        r.free_minutes = attr(p, end, "FreeMinutes", v, sizeof v) ? atoi(v) : 0;
        r.unit_minutes = attr(p, end, "UnitMinutes", v, sizeof v) ? atoi(v) : 0;
        r.unit_price = money(attr(p, end, "UnitPrice", v, sizeof v));
        r.day_cap = money(attr(p, end, "DayCap", v, sizeof v));
        if (r.unit_minutes <= 0) continue;
        rules[count++] = r;
    }
    return count;
}

static void rules_json(const rule_t *rules, int count, char *out, size_t size)
{
    size_t n = snprintf(out, size, "{\"rules\":[");
    for (int i = 0; i < count && n < size; i++)
        n += snprintf(out + n, size - n, "%s{\"sealId\":%d,\"freeMinutes\":%d,\"unitMinutes\":%d,\"unitPrice\":\"%ld.%02ld\",\"dayCap\":\"%ld.%02ld\"}",
                      i ? "," : "", rules[i].seal_id, rules[i].free_minutes, rules[i].unit_minutes,
                      rules[i].unit_price / 100, rules[i].unit_price % 100, rules[i].day_cap / 100, rules[i].day_cap % 100);
    if (n < size) snprintf(out + n, size - n, "]}");
}

/* JSON 里 "key": 之后的值（字符串去掉引号） */
static const char *json_value(const char *json, const char *key, char *value, size_t size)
{
    char pattern[64];
    snprintf(pattern, sizeof pattern, "\"%s\"", key);
    const char *p = json ? strstr(json, pattern) : NULL;
    if (!p) return NULL;
    p = strchr(p + strlen(pattern), ':');
    if (!p) return NULL;
    for (p++; *p == ' '; p++) ;
    const char *e;
    if (*p == '"') e = strchr(++p, '"');
    else for (e = p; *e && *e != ',' && *e != '}' && *e != ' '; e++) ;
    if (!e || (size_t)(e - p) >= size) return NULL;
    memcpy(value, p, e - p);
    value[e - p] = 0;
    return value;
}

static int parse_time(const char *text, time_t *t)
{
    struct tm tm;
    memset(&tm, 0, sizeof tm);
    if (!text || sscanf(text, "%d-%d-%d%*[ T]%d:%d:%d", &tm.tm_year, &tm.tm_mon, &tm.tm_mday, &tm.tm_hour, &tm.tm_min, &tm.tm_sec) != 6)
        return 0;
    tm.tm_year -= 1900;
    tm.tm_mon -= 1;
    *t = timegm(&tm);
    return 1;
}

static long units_fee(const rule_t *r, long minutes)
{
    long fee = (minutes + r->unit_minutes - 1) / r->unit_minutes * r->unit_price;
    return r->day_cap > 0 && fee > r->day_cap ? r->day_cap : fee;
}

static instance_t *get(int instance)
{
    return instance >= 0 && instance < MAX_INSTANCES && g_instances[instance].used ? &g_instances[instance] : NULL;
}

void inner_setUsedType(int iUsedType)
{
    g_used_type = iUsedType;
}

int inner_create(void)
{
    for (int i = 0; i < MAX_INSTANCES; i++)
        if (!g_instances[i].used)
        {
            memset(&g_instances[i], 0, sizeof g_instances[i]);
            g_instances[i].used = 1;
            return i;
        }
    return -1;
}

/* 0 成功；-1 实例不对，-2 读不到 XML，-3 XML 里没有规则 */
int inner_init(int instance, const char *xmlFile)
{
    instance_t *inst = get(instance);
    if (!inst) return -1;
    char *xml = load_xml(xmlFile);
    if (!xml) return -2;
    inst->count = parse_rules(xml, inst->rules);
    free(xml);
    return inst->count > 0 ? 0 : -3;
}

void inner_calculate_CS(int instance, const char *json, const char *bufMy, int *recvLen, char **recvBuff)
{
    char out[256], v[64];
    time_t in_time, out_time;
    instance_t *inst = get(instance);
    const rule_t *r = NULL;
    int seal = json_value(json, "sealId", v, sizeof v) ? atoi(v) : -1;
    for (int i = 0; inst && i < inst->count; i++)
        if (inst->rules[i].seal_id == seal) r = &inst->rules[i];
    if (!inst || inst->count == 0)
        snprintf(out, sizeof out, "{\"errorCode\":\"101\"}");
    else if (!r)
        snprintf(out, sizeof out, "{\"errorCode\":\"102\",\"sealId\":%d}", seal);
    else if (!parse_time(json_value(json, "inTime", v, sizeof v), &in_time) || !parse_time(json_value(json, "outTime", v, sizeof v), &out_time) || out_time < in_time)
        snprintf(out, sizeof out, "{\"errorCode\":\"103\"}");
    else
    {
        long minutes = (long)((out_time - in_time + 59) / 60), fee = 0;
        if (minutes > r->free_minutes)
            fee = minutes / 1440 * units_fee(r, 1440) + units_fee(r, minutes % 1440);
        snprintf(out, sizeof out, "{\"errorCode\":\"0\",\"sealId\":%d,\"stayMinutes\":%ld,\"freeMinutes\":%d,\"fee\":\"%ld.%02ld\"}",
                 seal, minutes, r->free_minutes, fee / 100, fee % 100);
    }
    *recvBuff = dup_out(out, recvLen);
}

void inner_free_CS(char **recvBuff)
{
    if (recvBuff && *recvBuff)
    {
        free(*recvBuff);
        *recvBuff = NULL;
    }
}

void inner_release(int instance)
{
    instance_t *inst = get(instance);
    if (!inst) return;
    free(inst->modification);
    memset(inst, 0, sizeof *inst);
}

/* 额外数据：set 存下，get 取回 */
int inner_setModificationData(int instance, const char *info1Json, const char *buf)
{
    instance_t *inst = get(instance);
    if (!inst || !buf) return -1;
    free(inst->modification);
    inst->modification = (char *)malloc(strlen(buf) + 1);
    strcpy(inst->modification, buf);
    return 0;
}

int inner_getModificationData(int instance, const char *info1Json, int *recvLen, char **recvBuff)
{
    instance_t *inst = get(instance);
    *recvLen = 0;
    *recvBuff = NULL;
    if (!inst || !inst->modification) return -1;
    *recvBuff = dup_out(inst->modification, recvLen);
    return 0;
}

void inner_getChargeBaseInfo(int instance, int *recvLen, char **recvBuff)
{
    char out[8192];
    instance_t *inst = get(instance);
    rules_json(inst ? inst->rules : NULL, inst ? inst->count : 0, out, sizeof out);
    *recvBuff = dup_out(out, recvLen);
}

void inner_getParkChargeStandardInfo(const char *xml, int *recvLen, char **recvBuff)
{
    char out[8192];
    rule_t rules[MAX_RULES];
    char *text = load_xml(xml);
    int count = text ? parse_rules(text, rules) : 0;
    free(text);
    rules_json(rules, count, out, sizeof out);
    *recvBuff = dup_out(out, recvLen);
}

/* 0 有效（至少一条规则），-1 无效 */
int inner_validate(const char *xml)
{
    rule_t rules[MAX_RULES];
    char *text = load_xml(xml);
    int count = text ? parse_rules(text, rules) : 0;
    free(text);
    return count > 0 ? 0 : -1;
}
