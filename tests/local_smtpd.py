# Local SMTP server for the tests (aiosmtpd on 127.0.0.1). Each mail it receives is written as
# one .eml file into OUTDIR before the server answers 250.
# usage: local_smtpd.py plain|starttls|smtps PORT OUTDIR [CERTFILE KEYFILE]
# starttls and smtps take a login: user@example.com / secret.
import os, ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

mode, port, outdir = sys.argv[1], int(sys.argv[2]), sys.argv[3]


class Handler:
    async def handle_DATA(self, server, session, envelope):
        with open(os.path.join(outdir, "%d.eml" % time.time_ns()), "wb") as f:
            f.write(envelope.original_content)
        return "250 OK"


def authenticate(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and (auth_data.login, auth_data.password) == (b"user@example.com", b"secret")
    return AuthResult(success=ok, handled=False)


kwargs = {}
if mode != "plain":
    context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
    context.load_cert_chain(sys.argv[4], sys.argv[5])
    kwargs = {"authenticator": authenticate, "auth_require_tls": mode == "starttls"}
    kwargs["tls_context" if mode == "starttls" else "ssl_context"] = context
controller = Controller(Handler(), hostname="127.0.0.1", port=port, **kwargs)
controller.start()
print("ready", flush=True)
while True:
    time.sleep(3600)
