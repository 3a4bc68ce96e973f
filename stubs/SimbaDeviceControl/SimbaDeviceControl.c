/*
 * Stand-in for SimbaDeviceControl.dll, the native control of the capture card devices (their LED
 * light and audio mixer): a device layer, not rebuilt here. This machine has no such device, so
 * the instance lists none; it keeps the last LED status and mixer setting it was told.
 */
#include <stdlib.h>

typedef struct { int led_status; int audio_source; int balance; } instance;

void *CreateInstance(void) { return calloc(1, sizeof(instance)); }

void DisposeInstance(void *p) { free(p); }

int GetDeviceCount(void *p) { return 0; }

/* No device has a name; the marshaller frees what it is given, so it gets NULL. */
char *GetDeviceDisplayName(void *p, int index) { return NULL; }

/* Booleans as the marshaller reads them (4-byte BOOL): a named device is never found. */
int SetDeviceLEDStatus(void *p, const char *name, int status) { return 0; }

int SetAllDeviceLEDStatus(void *p, int status) { ((instance *)p)->led_status = status; return 1; }

int SetDeviceAudioMixer(void *p, const char *name, int source, int balance) { return 0; }

int SetAllDeviceAudioMixer(void *p, int source, int balance)
{
    ((instance *)p)->audio_source = source;
    ((instance *)p)->balance = balance;
    return 1;
}
