/*
 * Stand-in for the parts of Windows' kernel32, advapi32 and user32 that NETCommon calls.
 * It is not Windows: Mono reaches it through the dllmap entries of NETCommon.dll.config.
 * - kernel32: GlobalMemoryStatusEx (figures from /proc/meminfo).
 * - advapi32: LookupAccountName (the machine's user database; user id N is S-1-22-1-N),
 *   LsaOpenPolicy, LsaAddAccountRights and LsaClose on a text file of "SID right" lines
 *   (NETCOMMON_LSA_RIGHTS, else a file in the temp folder), LsaNtStatusToWinError, FreeSid.
 * - user32: one message queue for the process; PostThreadMessage puts a message in.
 * Build: gcc -shared -fPIC -o libwin32.so win32.c -lpthread
 */
#include <errno.h>
#include <pthread.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MR_MID_NOT_FOUND 317
#define ERROR_NO_SUCH_PRIVILEGE 1313
#define ERROR_NONE_MAPPED 1332
#define STATUS_INVALID_HANDLE 0xC0000008u
#define STATUS_NO_SUCH_PRIVILEGE 0xC0000060u
#define WM_QUIT 0x0012

/* Mono's SetLastError reads errno, so the error is kept there. */
static void set_last_error(int code)
{
	errno = code;
}

/* ---- kernel32 ---- */

typedef struct
{
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint64_t ullTotalPhys;
	uint64_t ullAvailPhys;
	uint64_t ullTotalPageFile;
	uint64_t ullAvailPageFile;
	uint64_t ullTotalVirtual;
	uint64_t ullAvailVirtual;
	uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

int GlobalMemoryStatusEx(MEMORYSTATUSEX *ms)
{
	char line[256];
	unsigned long long kb, total = 0, avail = 0;
	FILE *f;

	if (ms == NULL || ms->dwLength != sizeof(MEMORYSTATUSEX))
	{
		set_last_error(ERROR_INVALID_PARAMETER);
		return 0;
	}
	f = fopen("/proc/meminfo", "r");
	if (f == NULL)
	{
		set_last_error(ERROR_INVALID_PARAMETER);
		return 0;
	}
	while (fgets(line, sizeof line, f))
	{
		if (sscanf(line, "MemTotal: %llu kB", &kb) == 1) total = kb * 1024;
		else if (sscanf(line, "MemAvailable: %llu kB", &kb) == 1) avail = kb * 1024;
	}
	fclose(f);
	memset(ms, 0, sizeof *ms);
	ms->dwLength = sizeof(MEMORYSTATUSEX);
	ms->ullTotalPhys = total;
	ms->ullAvailPhys = avail;
	ms->dwMemoryLoad = total ? (uint32_t)((total - avail) * 100 / total) : 0;
	return 1;
}

/* ---- advapi32 ---- */

#define SID_SIZE 16

int LookupAccountName(const char *systemName, const char *accountName, uint8_t *sid, uint32_t *cbSid,
	char *domainName, uint32_t *cchDomainName, int *use)
{
	char host[256];
	struct passwd *pw = accountName ? getpwnam(accountName) : NULL;
	uint32_t uid;
	size_t hostLength;

	(void)systemName;
	if (pw == NULL)
	{
		set_last_error(ERROR_NONE_MAPPED);
		return 0;
	}
	if (gethostname(host, sizeof host) != 0) strcpy(host, "localhost");
	host[sizeof host - 1] = 0;
	hostLength = strlen(host);
	if (sid == NULL || *cbSid < SID_SIZE || domainName == NULL || *cchDomainName < hostLength + 1)
	{
		*cbSid = SID_SIZE;
		*cchDomainName = (uint32_t)hostLength + 1;
		set_last_error(ERROR_INSUFFICIENT_BUFFER);
		return 0;
	}
	/* Revision 1, two sub-authorities, identifier authority 22, then 1 and the user id. */
	memset(sid, 0, SID_SIZE);
	sid[0] = 1;
	sid[1] = 2;
	sid[7] = 22;
	sid[8] = 1;
	uid = (uint32_t)pw->pw_uid;
	memcpy(sid + 12, &uid, 4);
	*cbSid = SID_SIZE;
	memcpy(domainName, host, hostLength + 1);
	*cchDomainName = (uint32_t)hostLength;
	*use = 1; /* SidTypeUser */
	set_last_error(0);
	return 1;
}

void FreeSid(void *sid)
{
	free(sid);
}

typedef struct
{
	uint16_t Length;
	uint16_t MaximumLength;
	uint16_t *Buffer;
} LSA_UNICODE_STRING;

typedef struct
{
	char path[4096];
} POLICY;

uint32_t LsaOpenPolicy(LSA_UNICODE_STRING *systemName, void *objectAttributes, int desiredAccess, POLICY **handle)
{
	const char *path = getenv("NETCOMMON_LSA_RIGHTS");
	const char *tmp = getenv("TMPDIR");
	POLICY *policy = calloc(1, sizeof(POLICY));

	(void)systemName;
	(void)objectAttributes;
	(void)desiredAccess;
	if (path != NULL && *path) snprintf(policy->path, sizeof policy->path, "%s", path);
	else snprintf(policy->path, sizeof policy->path, "%s/netcommon-lsa-rights", tmp && *tmp ? tmp : "/tmp");
	*handle = policy;
	return 0;
}

uint32_t LsaClose(POLICY *handle)
{
	free(handle);
	return 0;
}

/* A right is named Se...Privilege or Se...Right. */
static int is_right_name(const char *name)
{
	size_t n = strlen(name);
	if (n < 3 || strncmp(name, "Se", 2) != 0) return 0;
	if (n > 11 && strcmp(name + n - 9, "Privilege") == 0) return 1;
	return n > 7 && strcmp(name + n - 5, "Right") == 0;
}

/* UTF-16 with a length in bytes to UTF-8 (characters of the Basic Multilingual Plane). */
static void to_utf8(const LSA_UNICODE_STRING *s, char *out, size_t size)
{
	size_t i, o = 0;
	for (i = 0; i < s->Length / 2u && o + 4 < size; i++)
	{
		uint16_t c = s->Buffer[i];
		if (c < 0x80) out[o++] = (char)c;
		else if (c < 0x800)
		{
			out[o++] = (char)(0xC0 | (c >> 6));
			out[o++] = (char)(0x80 | (c & 0x3F));
		}
		else
		{
			out[o++] = (char)(0xE0 | (c >> 12));
			out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[o++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[o] = 0;
}

static void sid_to_string(const uint8_t *sid, char *out, size_t size)
{
	uint64_t authority = 0;
	uint32_t sub;
	int i, o;

	for (i = 2; i < 8; i++) authority = (authority << 8) | sid[i];
	o = snprintf(out, size, "S-%u-%llu", sid[0], (unsigned long long)authority);
	for (i = 0; i < sid[1]; i++)
	{
		memcpy(&sub, sid + 8 + 4 * i, 4);
		o += snprintf(out + o, size - o, "-%u", sub);
	}
}

uint32_t LsaAddAccountRights(POLICY *handle, const uint8_t *sid, LSA_UNICODE_STRING *rights, int count)
{
	char sidText[256], right[512], wanted[1024], line[1024];
	int i, held;
	FILE *f;

	if (handle == NULL || sid == NULL) return STATUS_INVALID_HANDLE;
	for (i = 0; i < count; i++)
	{
		to_utf8(&rights[i], right, sizeof right);
		if (!is_right_name(right)) return STATUS_NO_SUCH_PRIVILEGE;
	}
	sid_to_string(sid, sidText, sizeof sidText);
	for (i = 0; i < count; i++)
	{
		to_utf8(&rights[i], right, sizeof right);
		snprintf(wanted, sizeof wanted, "%s %s\n", sidText, right);
		held = 0;
		f = fopen(handle->path, "r");
		if (f != NULL)
		{
			while (!held && fgets(line, sizeof line, f)) held = strcmp(line, wanted) == 0;
			fclose(f);
		}
		if (held) continue;
		f = fopen(handle->path, "a");
		if (f == NULL) return STATUS_INVALID_HANDLE;
		fputs(wanted, f);
		fclose(f);
	}
	return 0;
}

int LsaNtStatusToWinError(uint32_t status)
{
	if (status == 0) return 0;
	if (status == STATUS_NO_SUCH_PRIVILEGE) return ERROR_NO_SUCH_PRIVILEGE;
	return ERROR_MR_MID_NOT_FOUND;
}

/* ---- user32 ---- */

typedef struct
{
	void *hwnd;
	uint32_t message;
	uintptr_t wParam;
	intptr_t lParam;
	uint32_t time;
	int32_t x;
	int32_t y;
} MSG;

typedef struct node
{
	MSG msg;
	struct node *next;
} NODE;

static NODE *head, *tail;
static pthread_mutex_t queue_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t queue_ready = PTHREAD_COND_INITIALIZER;

static MSG take_front(void)
{
	NODE *n = head;
	MSG msg = n->msg;
	head = n->next;
	if (head == NULL) tail = NULL;
	free(n);
	return msg;
}

int PostThreadMessage(uint32_t threadId, uint32_t message, uintptr_t wParam, intptr_t lParam)
{
	struct timespec now;
	NODE *n = calloc(1, sizeof(NODE));

	(void)threadId;
	clock_gettime(CLOCK_MONOTONIC, &now);
	n->msg.message = message;
	n->msg.wParam = wParam;
	n->msg.lParam = lParam;
	n->msg.time = (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
	pthread_mutex_lock(&queue_lock);
	if (tail) tail->next = n;
	else head = n;
	tail = n;
	pthread_cond_broadcast(&queue_ready);
	pthread_mutex_unlock(&queue_lock);
	return 1;
}

/* The window and message filters are not applied: the stand-in has no windows. */
int GetMessage(MSG *msg, void *hwnd, uint32_t min, uint32_t max)
{
	(void)hwnd;
	(void)min;
	(void)max;
	pthread_mutex_lock(&queue_lock);
	while (head == NULL) pthread_cond_wait(&queue_ready, &queue_lock);
	*msg = take_front();
	pthread_mutex_unlock(&queue_lock);
	return msg->message == WM_QUIT ? 0 : 1;
}

int PeekMessage(MSG *msg, void *hwnd, uint32_t min, uint32_t max, uint32_t remove)
{
	int found;

	(void)hwnd;
	(void)min;
	(void)max;
	pthread_mutex_lock(&queue_lock);
	found = head != NULL;
	if (found) *msg = (remove & 1) ? take_front() : head->msg;
	pthread_mutex_unlock(&queue_lock);
	return found;
}

/* No keyboard and no window procedures here. */
int TranslateMessage(const MSG *msg)
{
	(void)msg;
	return 0;
}

int DispatchMessage(const MSG *msg)
{
	(void)msg;
	return 0;
}
