/*
 * Stand-in for the Windows DLLs that BackupAgent.Utils calls (user32, kernel32, advapi32,
 * Netapi32, shell32), for running the library under Mono on a machine without Windows. It is
 * not Windows: it exports only the functions the library's jobs call and answers them from this
 * machine. BackupAgent.Utils.dll.config beside it sends those DllImport names here; on Windows
 * neither file is used.
 *
 * The Windows version is read at each call from the environment variable WIN32STUB_OSVERSION:
 *
 *     "major.minor.build productType suiteMask productInfo r2 [service pack text]"
 *
 * for example "6.1.7601 1 0x0100 1 0 Service Pack 1" (Windows 7 Ultimate, SP1) or
 * "5.2.3790 3 0 0 1" (Server 2003 R2). productType is 1 workstation, 2 domain controller,
 * 3 server; productInfo is what GetProductInfo reports; r2 is what GetSystemMetrics(SM_SERVERR2)
 * reports. Unset, GetVersionEx and GetProductInfo fail, as on a system they cannot read.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <locale.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/utsname.h>
#include <unistd.h>
#include <wctype.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;

#define ERROR_NOT_ALL_ASSIGNED 1300
#define ERROR_NO_SUCH_PRIVILEGE 1313
#define SE_SHUTDOWN_PRIVILEGE 19
#define SM_SERVERR2 89
#define VER_PLATFORM_WIN32_NT 2
#define PROCESSOR_ARCHITECTURE_INTEL 0
#define PROCESSOR_ARCHITECTURE_AMD64 9
#define PROCESSOR_ARCHITECTURE_ARM64 12
#define PROCESSOR_ARCHITECTURE_UNKNOWN 0xFFFF

/* Mono's embedding API: the running mono exports these. */
typedef struct _MonoObject MonoObject;
typedef struct _MonoString MonoString;
typedef struct _MonoClass MonoClass;
typedef struct _MonoImage MonoImage;
typedef struct _MonoDomain MonoDomain;
typedef struct _MonoMethod MonoMethod;
typedef struct _MonoMethodDesc MonoMethodDesc;
MonoImage *mono_get_corlib(void);
MonoDomain *mono_domain_get(void);
MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
MonoMethodDesc *mono_method_desc_new(const char *name, int include_namespace);
MonoMethod *mono_method_desc_search_in_class(MonoMethodDesc *desc, MonoClass *klass);
void mono_method_desc_free(MonoMethodDesc *desc);
MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
MonoString *mono_string_new_utf16(MonoDomain *domain, const WCHAR *text, int32_t len);
void *mono_object_unbox(MonoObject *obj);

/* UTF-16 text from the caller, as UTF-8 for printing. */
static void to_utf8(const WCHAR *text, char *out, size_t size)
{
	size_t n = 0;
	for (; text && *text && n + 4 < size; text++) {
		uint32_t c = *text;
		if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
		if (c < 0x80) {
			out[n++] = (char)c;
		} else if (c < 0x800) {
			out[n++] = (char)(0xC0 | (c >> 6));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			out[n++] = (char)(0xE0 | (c >> 12));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			out[n++] = (char)(0xF0 | (c >> 18));
			out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
			out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			out[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	out[n] = 0;
}

/* user32 */

/* From C.UTF-8's tables, as Windows answers from its own whatever the caller's locale. */
BOOL IsCharUpperW(WCHAR ch)
{
	static locale_t tables;
	if (!tables)
		tables = newlocale(LC_CTYPE_MASK, "C.UTF-8", (locale_t)0);
	return iswupper_l(ch, tables) ? 1 : 0;
}

/* kernel32: files, through Mono's own file layer so that FileStream accepts the handle. */

static MonoMethod *monoio_method(const char *signature)
{
	MonoClass *monoio = mono_class_from_name(mono_get_corlib(), "System.IO", "MonoIO");
	MonoMethodDesc *desc = mono_method_desc_new(signature, 1);
	MonoMethod *method = mono_method_desc_search_in_class(desc, monoio);
	mono_method_desc_free(desc);
	return method;
}

/* The creation dispositions 1 to 5 and the share flags have the values of FileMode and FileShare. */
intptr_t CreateFileW(const WCHAR *fileName, uint32_t desiredAccess, uint32_t shareMode,
	uint32_t securityAttributes, uint32_t creationDisposition, uint32_t flagsAndAttributes,
	int32_t templateFile)
{
	static MonoMethod *open;
	int32_t mode = (int32_t)creationDisposition, share = (int32_t)shareMode, options = 0, error = 0;
	int32_t access = ((desiredAccess & 0x80000000u) ? 1 : 0) | ((desiredAccess & 0x40000000u) ? 2 : 0);
	int32_t length = 0;
	void *args[6];
	MonoObject *exc = NULL, *result;

	if (!open)
		open = monoio_method("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,"
			"System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)");
	if (fileName[0] == '\\' && fileName[1] == '\\' && fileName[2] == '?' && fileName[3] == '\\')
		fileName += 4;
	while (fileName[length])
		length++;

	args[0] = mono_string_new_utf16(mono_domain_get(), fileName, length);
	args[1] = &mode;
	args[2] = &access;
	args[3] = &share;
	args[4] = &options;
	args[5] = &error;
	result = mono_runtime_invoke(open, NULL, args, &exc);
	if (exc || error != 0) {
		errno = error ? error : EIO;
		return -1;
	}
	return *(intptr_t *)mono_object_unbox(result);
}

BOOL CloseHandle(intptr_t handle)
{
	static MonoMethod *close;
	int32_t error = 0;
	void *args[2] = { &handle, &error };
	MonoObject *exc = NULL, *result;

	if (!close)
		close = monoio_method("System.IO.MonoIO:Close(intptr,System.IO.MonoIOError&)");
	result = mono_runtime_invoke(close, NULL, args, &exc);
	if (exc || !*(uint8_t *)mono_object_unbox(result)) {
		errno = error;
		return 0;
	}
	return 1;
}

/* kernel32: version and system information */

struct os_setting {
	int major, minor, build, product_type, suite_mask, product_info, r2;
	char service_pack[128];
};

static int read_os_setting(struct os_setting *s)
{
	const char *text = getenv("WIN32STUB_OSVERSION");
	memset(s, 0, sizeof(*s));
	return text && sscanf(text, "%d.%d.%d %i %i %i %i %127[^\n]", &s->major, &s->minor, &s->build,
		&s->product_type, &s->suite_mask, &s->product_info, &s->r2, s->service_pack) >= 7;
}

/* The layout of Win32.OSVERSIONINFOEX: an ANSI service-pack text of 128 characters. */
typedef struct {
	int32_t dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
	char szCSDVersion[128];
	int16_t wServicePackMajor, wServicePackMinor, wSuiteMask;
	uint8_t wProductType, wReserved;
} OSVERSIONINFOEX;

BOOL GetVersionEx(OSVERSIONINFOEX *info)
{
	struct os_setting s;
	if (!read_os_setting(&s))
		return 0;
	info->dwMajorVersion = s.major;
	info->dwMinorVersion = s.minor;
	info->dwBuildNumber = s.build;
	info->dwPlatformId = VER_PLATFORM_WIN32_NT;
	memcpy(info->szCSDVersion, s.service_pack, sizeof(info->szCSDVersion));
	info->wServicePackMajor = info->wServicePackMinor = 0;
	sscanf(s.service_pack, "Service Pack %hd", &info->wServicePackMajor);
	info->wSuiteMask = (int16_t)s.suite_mask;
	info->wProductType = (uint8_t)s.product_type;
	info->wReserved = 0;
	return 1;
}

BOOL GetProductInfo(int32_t major, int32_t minor, int32_t spMajor, int32_t spMinor, uint32_t *productType)
{
	struct os_setting s;
	int known = read_os_setting(&s);
	*productType = known ? (uint32_t)s.product_info : 0;
	return known;
}

int32_t GetSystemMetrics(int32_t metric)
{
	struct os_setting s;
	return metric == SM_SERVERR2 && read_os_setting(&s) ? s.r2 : 0;
}

/* The layout of SYSTEM_INFO, whose address fields and processor mask are pointer-sized. */
typedef struct {
	int16_t wProcessorArchitecture, wReserved;
	uint32_t dwPageSize;
	void *lpMinimumApplicationAddress, *lpMaximumApplicationAddress;
	uintptr_t dwActiveProcessorMask;
	uint32_t dwNumberOfProcessors, dwProcessorType, dwAllocationGranularity;
	int16_t wProcessorLevel, wProcessorRevision;
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
	struct utsname name;
	long processors = sysconf(_SC_NPROCESSORS_ONLN);
	memset(info, 0, sizeof(*info));
	info->wProcessorArchitecture = (int16_t)PROCESSOR_ARCHITECTURE_UNKNOWN;
	if (uname(&name) == 0) {
		if (strcmp(name.machine, "x86_64") == 0)
			info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_AMD64;
		else if (strcmp(name.machine, "i386") == 0 || strcmp(name.machine, "i686") == 0)
			info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_INTEL;
		else if (strcmp(name.machine, "aarch64") == 0)
			info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_ARM64;
	}
	info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
	info->dwNumberOfProcessors = processors > 0 ? (uint32_t)processors : 1;
}

BOOL GetNativeSystemInfo(SYSTEM_INFO *info)
{
	GetSystemInfo(info);
	return 1;
}

/* kernel32: modules. The Windows DLL names the library asks for are this stand-in. */

static const char *windows_dlls[] = { "kernel32", "kernel32.dll", "user32.dll", "advapi32.dll",
	"netapi32.dll", "shell32.dll" };

intptr_t LoadLibrary(const char *name)
{
	Dl_info self;
	void *handle = dlopen(name, RTLD_LAZY);
	for (size_t i = 0; !handle && i < sizeof(windows_dlls) / sizeof(windows_dlls[0]); i++)
		if (strcasecmp(name, windows_dlls[i]) == 0 && dladdr((void *)LoadLibrary, &self))
			handle = dlopen(self.dli_fname, RTLD_LAZY);
	return (intptr_t)handle;
}

intptr_t GetProcAddress(intptr_t module, const char *name)
{
	return (intptr_t)dlsym((void *)module, name);
}

BOOL FreeLibrary(intptr_t module)
{
	return dlclose((void *)module) == 0;
}

/* Netapi32 */

int32_t NetGetJoinInformation(const WCHAR *server, WCHAR **domain, int32_t *status)
{
	char name[256] = "";
	size_t length;
	*domain = NULL;
	*status = 1; /* NetSetupUnjoined */
	if (getdomainname(name, sizeof(name) - 1) == 0 && name[0] && strcmp(name, "(none)") != 0) {
		length = strlen(name);
		*domain = calloc(length + 1, sizeof(WCHAR));
		for (size_t i = 0; i < length; i++)
			(*domain)[i] = (unsigned char)name[i];
		*status = 3; /* NetSetupDomainName */
	}
	return 0;
}

int32_t NetApiBufferFree(void *buffer)
{
	free(buffer);
	return 0;
}

/* advapi32: privileges. Only root may adjust them. */

BOOL OpenProcessToken(intptr_t process, uint32_t desiredAccess, intptr_t *token)
{
	*token = (intptr_t)getpid();
	return 1;
}

BOOL LookupPrivilegeValueA(const char *systemName, const char *name, int64_t *luid)
{
	if (name == NULL || strcmp(name, "SeShutdownPrivilege") != 0) {
		errno = ERROR_NO_SUCH_PRIVILEGE;
		return 0;
	}
	*luid = SE_SHUTDOWN_PRIVILEGE;
	return 1;
}

BOOL AdjustTokenPrivileges(intptr_t token, BOOL disableAll, void *newState, int32_t bufferLength,
	void *previousState, void *returnLength)
{
	if (geteuid() != 0) {
		errno = ERROR_NOT_ALL_ASSIGNED;
		return 0;
	}
	return 1;
}

/* user32, kernel32, shell32: what would reach the machine is only written to standard error. */

BOOL ExitWindowsEx(uint32_t flags, int32_t reserved)
{
	fprintf(stderr, "ExitWindowsEx: flags 0x%02x\n", flags);
	fflush(stderr);
	return 1;
}

int32_t Beep(int32_t frequency, int32_t duration)
{
	fprintf(stderr, "Beep: %d Hz, %d ms\n", frequency, duration);
	fflush(stderr);
	if (duration > 0)
		usleep((useconds_t)duration * 1000);
	return 1;
}

int32_t SHObjectProperties(int32_t owner, int32_t flags, const WCHAR *name, const WCHAR *param)
{
	char text[1024];
	to_utf8(name, text, sizeof(text));
	fprintf(stderr, "SHObjectProperties: %s\n", text);
	fflush(stderr);
	return 1;
}
