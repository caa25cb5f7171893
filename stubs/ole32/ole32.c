/* Stand-in for the one ole32.dll function that COM creation under Mono calls: CoCreateInstance, which Mono's
 * System.__ComObject imports when the SELLEZO ClientService's SecurityBuilder creates the Windows Firewall manager by
 * its CLSID (Activator.CreateInstance(Type.GetTypeFromCLSID(...))). There is no COM here; without this library, or
 * with a creation that fails, Mono 6.8 aborts the whole process instead of throwing. So every class is "created" as
 * one object that answers only IUnknown: a cast to any other COM interface (INetFwMgr) fails, as the caller expects of
 * a class that lacks it. Built by ole32.targets with the C compiler (cc); Mono looks for "libole32.so" on
 * LD_LIBRARY_PATH, which scripts/start-client.sh and the ClientService tests point at the output folder. */
#include <string.h>

typedef struct { unsigned int Data1; unsigned short Data2, Data3; unsigned char Data4[8]; } GUID;
typedef struct Unknown Unknown;
typedef struct
{
    int (*QueryInterface)(Unknown *self, const GUID *iid, void **result);
    unsigned int (*AddRef)(Unknown *self);
    unsigned int (*Release)(Unknown *self);
} UnknownVtbl;
struct Unknown { const UnknownVtbl *vtbl; };

#define S_OK 0
#define E_NOINTERFACE ((int)0x80004002)

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46 } };

static int QueryInterface(Unknown *self, const GUID *iid, void **result)
{
    *result = memcmp(iid, &IID_IUnknown, sizeof(GUID)) == 0 ? self : NULL;
    return *result ? S_OK : E_NOINTERFACE;
}

/* The one object lives as long as the library: counting references has nothing to free. */
static unsigned int AddRef(Unknown *self) { return 1; }
static unsigned int Release(Unknown *self) { return 1; }

static const UnknownVtbl vtbl = { QueryInterface, AddRef, Release };
static Unknown object = { &vtbl };

int CoCreateInstance(const GUID *clsid, void *outer, unsigned int context, const GUID *iid, void **result)
{
    return QueryInterface(&object, iid, result);
}
