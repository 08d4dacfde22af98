// Result codes of the certification and game servers. The server stand-in (stubs/Server) compiles
// this same file, so both sides share the values.
enum ERROR_RESULT
{
    SUCCESS = 0,
    NOT_FOUND_ACCOUNT = 1,
    EXIGST_GOOGLE_ACCOUNT = 2,
    NOT_FOUND_PLAYER_DATA = 3,
    NOT_FOUND_SECIAL_PURCHASE_DATA = 4,
    EXIST_PLAYER_DATA = 5,
}
