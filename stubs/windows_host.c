/*
 * Stand-in for the Windows host calls that the SDK makes through P/Invoke, for Mono on Linux.
 * Built by the SDK's project as libwindows_host.so and mapped in Evrinex.MultiPlatformSDK.Embed.dll.config:
 * - kernel32 OutputDebugString: passes the message on to the debug output, here standard error.
 * - CRYPT32 CertOpenStore, CertEnumCertificatesInStore, CertCloseStore: the machine's certificate
 *   stores. Mono cannot build a certificate from a native handle, so every store is empty.
 */
#include <stdio.h>

static int empty_store;

void OutputDebugString(const char *message)
{
    fprintf(stderr, "%s\n", message);
}

void *CertOpenStore(int store_provider, int encoding_type, int crypt_provider, int flags, const void *store_name)
{
    return &empty_store;
}

void *CertEnumCertificatesInStore(void *store, void *previous_certificate)
{
    return 0;
}

int CertCloseStore(void *store, int flags)
{
    return store == &empty_store;
}
