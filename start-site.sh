#!/usr/bin/env bash
# Starts the site on 127.0.0.1 the way IIS would host it here: nginx in front of
# fastcgi-mono-server4, with the SQL Server stand-in (stubs/tds_server.py) first.
# Usage: ./start-site.sh [site root] [port]   (build the solution first)
here=$(cd "$(dirname "$0")" && pwd)
site=$(cd "${1:-$here/AlertUpdate}" && pwd)
port=${2:-8080}
run=$(mktemp -d)
export NTLM_USER_FILE=${NTLM_USER_FILE:-$here/stubs/ntlm_users}
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"; exit' EXIT TERM INT
python3 "$here/stubs/tds_server.py" &
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$((port + 1));
    }
  }
}
CONF
cd "$site"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
nginx -c "$run/nginx.conf" -g 'daemon off;' &
wait
