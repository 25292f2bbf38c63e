/* Stand-in for the Windows keyboard state API (user32.dll GetKeyState): toggle state kept for the stand-in keyboard. */
static short toggled[256];
short GetKeyState(int key) { return key >= 0 && key < 256 ? toggled[key] : 0; }
void StandInSetKeyToggled(int key, int on) { if (key >= 0 && key < 256) toggled[key] = on ? 1 : 0; }
