/* Stand-in for port.dll, the BoxedApp SDK: a commercial virtualisation engine that is not had here.
   Built as libport.so beside PPS.exe, where Mono finds it for "port.dll". It holds only the functions
   that the launcher calls and virtualises nothing: what the launcher writes goes to the real registry. */
void BoxedAppSDK_SetContext(const char *code) { (void)code; }
int BoxedAppSDK_Init(void) { return 1; }
void BoxedAppSDK_EnableOption(unsigned int option, int enable) { (void)option; (void)enable; }
void BoxedAppSDK_Exit(void) { }
