/* Stands in for kernel32.dll under Mono (dllmap in App.config): the time functions the program
 * imports. SystemTimeToFileTime and FileTimeToSystemTime convert between SYSTEMTIME and FILETIME
 * (100 ns ticks since 1601-01-01, proleptic Gregorian calendar); SystemTimeToTzSpecificLocalTime and
 * TzSpecificLocalTimeToSystemTime apply the biases and transition rules of the
 * TIME_ZONE_INFORMATION passed in, as Windows does; SetLocalTime sets the system clock from a time
 * in the machine's local zone. */
#include <errno.h>
#include <stdint.h>
#include <time.h>

typedef struct { uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;
typedef struct { uint32_t dwLowDateTime, dwHighDateTime; } FILETIME;
typedef struct {
	int32_t Bias;
	uint16_t StandardName[32];
	SYSTEMTIME StandardDate;
	int32_t StandardBias;
	uint16_t DaylightName[32];
	SYSTEMTIME DaylightDate;
	int32_t DaylightBias;
} TIME_ZONE_INFORMATION;

#define TICKS_PER_MS 10000LL
#define TICKS_PER_MINUTE 600000000LL
#define TICKS_PER_DAY (1440 * TICKS_PER_MINUTE)

/* Days from 1601-01-01 to the given date. */
static int64_t days_from_date(int64_t y, int m, int d)
{
	y -= m <= 2;
	int64_t era = y / 400, yoe = y % 400;
	int64_t doy = (153 * (m > 2 ? m - 3 : m + 9) + 2) / 5 + d - 1;
	return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 584694;
}

static int month_length(int y, int m)
{
	return m == 2 ? 28 + (y % 4 == 0 && (y % 100 != 0 || y % 400 == 0)) : 30 + ((m + (m > 7)) & 1);
}

static int64_t ticks_of(const SYSTEMTIME *st)
{
	return days_from_date(st->wYear, st->wMonth, st->wDay) * TICKS_PER_DAY
		+ ((st->wHour * 60LL + st->wMinute) * 60 + st->wSecond) * 1000 * TICKS_PER_MS + st->wMilliseconds * TICKS_PER_MS;
}

static void system_time_of(int64_t ticks, SYSTEMTIME *st)
{
	int64_t days = ticks / TICKS_PER_DAY, rest = ticks % TICKS_PER_DAY / TICKS_PER_MS;
	st->wDayOfWeek = (days + 1) % 7; /* 1601-01-01 was a Monday */
	int64_t z = days + 584694, era = z / 146097, doe = z % 146097;
	int64_t yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
	int64_t doy = doe - (365 * yoe + yoe / 4 - yoe / 100), mp = (5 * doy + 2) / 153;
	st->wDay = doy - (153 * mp + 2) / 5 + 1;
	st->wMonth = mp < 10 ? mp + 3 : mp - 9;
	st->wYear = era * 400 + yoe + (st->wMonth <= 2);
	st->wMilliseconds = rest % 1000;
	st->wSecond = rest / 1000 % 60;
	st->wMinute = rest / 60000 % 60;
	st->wHour = rest / 3600000;
}

int SystemTimeToFileTime(const SYSTEMTIME *st, FILETIME *ft)
{
	if (st->wYear < 1601 || st->wYear > 30827 || st->wMonth < 1 || st->wMonth > 12 || st->wDay < 1
		|| st->wDay > month_length(st->wYear, st->wMonth) || st->wHour > 23 || st->wMinute > 59
		|| st->wSecond > 59 || st->wMilliseconds > 999)
		return 0;
	int64_t ticks = ticks_of(st);
	ft->dwLowDateTime = (uint32_t)ticks;
	ft->dwHighDateTime = (uint32_t)(ticks >> 32);
	return 1;
}

int FileTimeToSystemTime(const FILETIME *ft, SYSTEMTIME *st)
{
	if (ft->dwHighDateTime & 0x80000000u)
		return 0;
	system_time_of((int64_t)ft->dwHighDateTime << 32 | ft->dwLowDateTime, st);
	return 1;
}

/* The local time at which a transition rule falls in the year: with wYear 0 the wDay-th
 * (5 = last) wDayOfWeek of wMonth, else the day wDay of wMonth. */
static int64_t transition(const SYSTEMTIME *rule, int year)
{
	int64_t day = days_from_date(year, rule->wMonth, 1);
	if (rule->wYear == 0) {
		day += (rule->wDayOfWeek - (day + 1) % 7 + 7) % 7 + 7 * (rule->wDay - 1);
		while (day >= days_from_date(year, rule->wMonth, 1) + month_length(year, rule->wMonth))
			day -= 7;
	} else
		day += rule->wDay - 1;
	return day * TICKS_PER_DAY + ((rule->wHour * 60LL + rule->wMinute) * 60 + rule->wSecond) * 1000 * TICKS_PER_MS
		+ rule->wMilliseconds * TICKS_PER_MS;
}

static int valid_rule(const SYSTEMTIME *rule)
{
	return rule->wMonth >= 1 && rule->wMonth <= 12 && rule->wDayOfWeek <= 6
		&& (rule->wYear ? rule->wDay >= 1 && rule->wDay <= 31 : rule->wDay >= 1 && rule->wDay <= 5);
}

/* The bias in minutes (UTC = local time + bias) in force at the given time, which is UTC when
 * utc is set, else local; -1 when the zone's rules are not valid. The daylight period begins at
 * DaylightDate in standard time and ends at StandardDate in daylight time. */
static int bias_at(const TIME_ZONE_INFORMATION *tz, int64_t ticks, int utc, int64_t *bias)
{
	*bias = tz->Bias;
	if (tz->DaylightDate.wMonth == 0)
		return 0;
	if (!valid_rule(&tz->DaylightDate) || !valid_rule(&tz->StandardDate))
		return -1;
	int64_t standard = utc ? ticks - (tz->Bias + tz->StandardBias) * TICKS_PER_MINUTE : ticks;
	int64_t daylight = utc ? ticks - (tz->Bias + tz->DaylightBias) * TICKS_PER_MINUTE : ticks;
	SYSTEMTIME st;
	system_time_of(standard, &st);
	int started = standard >= transition(&tz->DaylightDate, st.wYear);
	int ended = daylight >= transition(&tz->StandardDate, st.wYear);
	int north = tz->DaylightDate.wMonth < tz->StandardDate.wMonth;
	*bias += (north ? started && !ended : started || !ended) ? tz->DaylightBias : tz->StandardBias;
	return 0;
}

static int convert(const TIME_ZONE_INFORMATION *tz, const SYSTEMTIME *in, SYSTEMTIME *out, int utc)
{
	FILETIME ft;
	int64_t bias;
	if (!SystemTimeToFileTime(in, &ft) || bias_at(tz, ticks_of(in), utc, &bias))
		return 0;
	int64_t ticks = ticks_of(in) + (utc ? -bias : bias) * TICKS_PER_MINUTE;
	if (ticks < 0)
		return 0;
	system_time_of(ticks, out);
	return 1;
}

int SystemTimeToTzSpecificLocalTime(const TIME_ZONE_INFORMATION *tz, const SYSTEMTIME *universal, SYSTEMTIME *local)
{
	return convert(tz, universal, local, 1);
}

int TzSpecificLocalTimeToSystemTime(const TIME_ZONE_INFORMATION *tz, const SYSTEMTIME *local, SYSTEMTIME *universal)
{
	return convert(tz, local, universal, 0);
}

int SetLocalTime(const SYSTEMTIME *st)
{
	FILETIME ft;
	struct tm tm = { .tm_year = st->wYear - 1900, .tm_mon = st->wMonth - 1, .tm_mday = st->wDay,
		.tm_hour = st->wHour, .tm_min = st->wMinute, .tm_sec = st->wSecond, .tm_isdst = -1 };
	struct timespec ts = { 0, st->wMilliseconds * 1000000L };
	if (!SystemTimeToFileTime(st, &ft) || (ts.tv_sec = mktime(&tm)) == -1) {
		errno = EINVAL;
		return 0;
	}
	return clock_settime(CLOCK_REALTIME, &ts) == 0;
}
