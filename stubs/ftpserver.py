# Stand-in for the maker's FTP host: a real FTP server (Debian's python3-pyftpdlib) on 127.0.0.1
# over one folder, with FtpAccess's user and FtpAccessOld's user. It offers explicit FTPS (AUTH TLS)
# with the given certificate and key (one PEM file), and still serves plain FTP.
# Usage: /usr/bin/python3 stubs/ftpserver.py <folder> <port> <pem>
import os, sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer

root = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else "ftproot")
port = int(sys.argv[2]) if len(sys.argv) > 2 else 21
os.makedirs(root, exist_ok=True)
authorizer = DummyAuthorizer()
authorizer.add_user("YOUR_FTP_USER", "YOUR_FTP_PASSWORD", root, perm="elradfmwMT")
authorizer.add_user("<FTP_LOGIN_ID>", "<FTP_PASSWORD>", root, perm="elradfmwMT")
handler = TLS_FTPHandler
handler.certfile = sys.argv[3]
handler.authorizer = authorizer
FTPServer(("127.0.0.1", port), handler).serve_forever()
